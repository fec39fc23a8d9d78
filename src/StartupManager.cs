/*
 * Drives app startup from launch to the first scene. Start checks Google Play services on Google
 * builds, initializes plugins and managers, starts the connection check and the config and
 * localization downloads without waiting, sends startup analytics and plays the splash video. When
 * the video ends, VideoEnded waits for the connection result and both downloads, then branches on
 * m_offline_state. Online mode restores the session and initializes purchases and Facebook before
 * picking Onboarding or home; the offline states show dialogs that may retry the downloads. Shared
 * state is a set of flags written by async callbacks and polled by coroutines.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Belsadex.Bravetor.OnBoarding;
using static Belsadex.Bravetor.Analytics.Events;
using Belsadex.Bravetor.Model;

public class StartupManager : MonoBehaviour
{
	/// <summary>
	/// Result of the startup connection check; NONE means no answer yet and is what
	/// WaitForInternetStatus polls on.
	/// </summary>
	enum OFFLINE_STATES
	{
		ONLINE,
		OFFLINE_CAN_LOGIN,
		OFFLINE_NO_LOGIN,
		NONE
	};

	[Header("Scripts")]
	public SplashScreenMgr splashScreen;
	public OfflineModeController offlineController;

	public GameObject googleServicesErrorCanvas;
	public GameObject downloadVersionCanvas;

	public Canvas startupCover; //Paint of the Intro Video.
	public SplashVideo splashVideo;

    /// <summary>
    /// Both are cleared when downloads start and set by their callbacks whatever the outcome;
    /// WaitForConfigAndLanguage polls them.
    /// </summary>
    private bool configDownloaded = false;
    private bool languageDownloaded = false;	
	/// <summary>
	/// True when the stored version differs from the current one, first install included; it forces
	/// fresh downloads and old bundle cleanup.
	/// </summary>
	private bool new_app_version = false;
	private bool m_showOnBoarding = false;
	/// <summary>
	/// Null while a session request is pending, true when the session was restored, false when it
	/// failed or a new Facebook user needs onboarding.
	/// </summary>
	private bool? m_sessionRestored = false;
	/// <summary>
	/// Polling interval in seconds for the wait loops that watch callback flags.
	/// </summary>
	private float TIME_WAIT_WHILE = 0.5f;
	private OFFLINE_STATES m_offline_state = OFFLINE_STATES.NONE;

	/// <summary>
	/// Asks GoogleApiAvailability for a status code through JNI and compares it with
	/// ConnectionResult.SUCCESS; any other code is logged with its error string and shows the error
	/// canvas if one is assigned. Returning false makes Start stop before any initialization.
	/// </summary>
	private bool CheckGoogleServicesInstallation()
	{
		DebugSystem.Log("Checking google services availability");
		
		bool result = false;
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");            
		AndroidJavaClass googleApiClass = new AndroidJavaClass("com.google.android.gms.common.GoogleApiAvailability");
		AndroidJavaObject googleApiObject = googleApiClass.CallStatic<AndroidJavaObject>("getInstance");
		int googleAvailabilityResult = googleApiObject.Call<int>("isGooglePlayServicesAvailable",currentActivity);

		AndroidJavaClass connectionResultClass = new AndroidJavaClass("com.google.android.gms.common.ConnectionResult");						
		int connectionStatus = connectionResultClass.GetStatic<int>("SUCCESS");

		if (googleAvailabilityResult != connectionStatus) 
		{
			string error_message = googleApiObject.Call<string>("getErrorString", googleAvailabilityResult);
			DebugSystem.LogError ("Google_services_availability", error_message);

			if (googleServicesErrorCanvas != null) googleServicesErrorCanvas.SetActive (true);

			result = false;
		} else {
			result = true;
		}

		return result;
	}

	/// <summary>
	/// Triggers the client's (customer) click on the "download play services" button.
	/// </summary>
	public void DownloadClick()
	{
		DebugSystem.Log("Checking Google Play Store");

		ExtendedMethods.OpenURL( "https://play.google.com/store/apps/details?id=com.google.android.gms" );
	}

	public void ExitClick()
    {
        Application.Quit();
    }

	public void enableDownloadVersionCanvas()
	{
		downloadVersionCanvas.SetActive(true);
	}

	// This function is called when the user wants to download the latest version of LK
	// It is called in the unity editor
	public void DownloadNewVersionClick() {
		// Records the forced-update click with the required version, then opens the store URL for
		// the current platform from the minimum version config; other platforms open nothing.
		ForceUpdate.ForceUpdateClick(ConfigJSONReader.MinimunVersion.ToString("version",""));
		switch (Config.platform)
		{
		case Config.Platform.Google:
			Application.OpenURL(ConfigJSONReader.MinimunVersion.ToString("urlAndroid",""));
			return;
		
		case Config.Platform.IOs:
			Application.OpenURL(ConfigJSONReader.MinimunVersion.ToString("urlIOS",""));
			return;
		
		case Config.Platform.Amazon:
			Application.OpenURL(ConfigJSONReader.MinimunVersion.ToString("urlAmazon",""));
			break;
		}			
	}

	#region "INIT Startup Manager"
	IEnumerator Start()
	{
		// Exiting here leaves the app on the error canvas, because the splash video never plays
		// and nothing else starts.
		if ((Config.platform == Config.Platform.Google) && (!CheckGoogleServicesInstallation())) {
			yield break;
		}


		CheckNewAppVersion();
		// Must run before splashVideo.Play below, so the end of the video reaches OnLogoVideoEnd.
		SubscribeToEvents();
		InitializePlugins();
		InitializeManagers();
		SetupEventGlobalParams();

		// Connectivity is assumed on until the check's callback sets m_offline_state, which
		// VideoEnded waits on.
		NetworkMgr.GetInstance().SetInternetConnection(true);
		RalrezoAPI.getInstance().CheckStartConnection(checkInternetCallback);

		// The downloads run alongside the splash video, and their flags are only checked after it
		// ends.
		DownloadConfigAndLocalization();
		SendAppOpen();

		SendPlayerPrefEvent();

		RalrezoManager.GetInstance().startSession();

		splashVideo.Play();
	}

	private void CheckNewAppVersion()
	{
		// PlayerPrefs returns an empty string for a missing key, so the flag is true on a first
		// install and on the first launch of each new version.
		new_app_version = PlayerPrefs.GetString("LAST_APP_VERSION") != ContextAPI.versionCode;
		PlayerPrefs.SetString("LAST_APP_VERSION", ContextAPI.versionCode);
	}

	private void OnLogoVideoEnd()
	{
		StartCoroutine(VideoEnded());
	}

	private IEnumerator VideoEnded()
	{
		// Initialized before the waits; it must also report not busy before the branch below runs.
		splashScreen.Init();

		yield return StartCoroutine(WaitForInternetStatus());		//Wait for Service status
		yield return StartCoroutine(WaitForConfigAndLanguage());	//Wait for config and Language 

		while (splashScreen.IsBusy())
		{
			yield return new WaitForEndOfFrame();
		}
		// Empty config or localization forces the no-login offline path, overriding whatever state
		// the connection check set.
		if (ConfigJSONReader.getInstance().IsEmpty() || LocalizationJSONReader.getInstance().IsEmpty())
		{
			m_offline_state = OFFLINE_STATES.OFFLINE_NO_LOGIN;
		}

		Coroutine myCoroutine = null;
		switch (m_offline_state)
		{
			case OFFLINE_STATES.ONLINE:
			myCoroutine = StartCoroutine(OnlineMode());
			break;
			case OFFLINE_STATES.OFFLINE_CAN_LOGIN:
			OfflineCanLogin();
			break;
			case OFFLINE_STATES.OFFLINE_NO_LOGIN:
			OfflineNoLogin();
			break;
		}
		// Only the online branch is awaited; the offline branches show dialogs and carry on from
		// their callbacks.
		if (myCoroutine != null) yield return myCoroutine;
	}

	private IEnumerator WaitForInternetStatus()
	{
		while (m_offline_state == OFFLINE_STATES.NONE)
		{
			yield return new WaitForSeconds(TIME_WAIT_WHILE);
		}
	}
	

	void InitializePlugins()
	{
		DebugSystem.Init();
		FBManager.Init();
		Fabric.Crashlytics.Crashlytics.SetDebugMode(Config.DevEnv());
	}

	void InitializeManagers()
	{
		// Results are discarded; these calls only touch each manager's instance.
		PushNotificationsMgr.GetInstance();
        AdjustMgr.GetInstance();
        ReferralMgr.GetInstance();

    }

	void SetupEventGlobalParams()
	{
		Belsadex.Bravetor.Analytics.Events.SetGlobalParam(Belsadex.Bravetor.Analytics.Events.Parameter.Mode, Belsadex.Bravetor.Analytics.Events.Value.App_Open);
	}
	
	void SendAppOpen()
	{
		// The push id is sent only when the launch source is not Organic; organic opens send an
		// empty id.
		string pushID = "";
		string pushSource = PushNotificationsMgr.GetInstance().sourcePushNotification;
		if (pushSource != "Organic")
		{
			pushID = PushNotificationsMgr.GetInstance().PushID;
		}
		Belsadex.Bravetor.Analytics.Events.Startup.SendAppOpen(pushSource, pushID);
	}

	void SendPlayerPrefEvent()
	{
		// Replays one event saved to PlayerPrefs on a previous run: it is enqueued and the key
		// deleted, so it is sent at most once; an empty stored string is left in place.
		if (PlayerPrefs.HasKey(ActivityRuntimeData.TEMP_EVENT_KEY))
		{
			string serialized = PlayerPrefs.GetString(ActivityRuntimeData.TEMP_EVENT_KEY);
			if (!string.IsNullOrEmpty(serialized))
			{
				JSON _e = new JSON();
				_e.serialized = serialized;
				RalrezoEventMgr.EnqueueEvent(_e);
				PlayerPrefs.DeleteKey(ActivityRuntimeData.TEMP_EVENT_KEY);

				DebugSystem.Log("(Saved Lesson Play) Event => " + _e.serialized);
			}
		}
	}

	void SubscribeToEvents()
	{
		DebugSystem.OnLogError += Logs.SendLogError;
		splashVideo.OnEnd += OnLogoVideoEnd;
	}

	/// <summary>
	/// A failed check falls back to offline login: a usable previous session gives
	/// OFFLINE_CAN_LOGIN, otherwise OFFLINE_NO_LOGIN. Any success means ONLINE, and txt and errors
	/// are not read.
	/// </summary>
	void checkInternetCallback(bool success, string txt, int[] errors)
	{
		if (!success)
		{
			if (RalrezoAPI.getInstance().LoginOffline())
			{
				//SESION ANTERIOR
				m_offline_state = OFFLINE_STATES.OFFLINE_CAN_LOGIN;
			}
			else
			{
				//NO TENGO SESION
				m_offline_state = OFFLINE_STATES.OFFLINE_NO_LOGIN;
			}
		}
		else
		{
			m_offline_state = OFFLINE_STATES.ONLINE;
		}
	}

    private void DownloadConfigAndLocalization(bool waitForDownload = false)
    {
		// Clearing both flags first makes a retry wait for the new downloads and not for results
		// from earlier ones.
		configDownloaded = false;
		languageDownloaded = false;
		
        bool _forceUpdate;
		// Config is force-downloaded only on a new app version; localization also when
		// Localization.HasDeviceISOChanged is true. Callers check later whether the results are
		// empty.
		ConfigJSONReader.getInstance().DownloadFile((success, txt, errors) =>
		{
			configDownloaded = true;
		}, new_app_version);

        _forceUpdate = Localization.HasDeviceISOChanged() || new_app_version;
        LocalizationJSONReader.getInstance().DownloadFile((success, txt, errors) =>
		{
			languageDownloaded = true;
        }, _forceUpdate);
	}

	private IEnumerator WaitForConfigAndLanguage ()
	{
		// Config is awaited first, then localization; both started together, so the total wait is
		// the longer download rounded up to the poll interval.
		while (!configDownloaded)
		{
			yield return new WaitForSeconds(TIME_WAIT_WHILE);
		}
		while (!languageDownloaded)
		{
			yield return new WaitForSeconds(TIME_WAIT_WHILE);
		}
		DebugSystem.Log ("Config and Localization downloaded");
		RalrezoEventMgr.ResetContext();
	}

	/// <summary>
	/// Session restore is awaited before words, topics and purchases load, and topic loading runs
	/// without being awaited. Facebook must report initialized before UXCam starts, and the next
	/// scene is chosen only when the minimum version check passes; otherwise the update canvas
	/// stays up.
	/// </summary>
	private IEnumerator OnlineMode()
	{
		yield return StartCoroutine(RestoreSession());
		WordsMgr.LoadWords();
		StartCoroutine(LoadTopicMgr());

		RalrezoManager.GetInstance().GetComponent<RalrezoIAP>().Init();
		RalrezoManager.GetInstance().GetComponent<RalrezoIAP>().InitOnline();
		SubscriptionController.Create();

		yield return StartCoroutine(InitializeFB());
		UXCamMgr.GetInstance().Init();

		if (CheckMinimumVersion())
		{
			StartCoroutine(CalculateNextScene());
		}
	}

  private IEnumerator InitializeFB()
  {
		while(!FBManager.isInitialized())
		{
			yield return new WaitForSeconds(TIME_WAIT_WHILE);
		}
		DebugSystem.Log ("FACEBOOK LOGGED => " + FBManager.isLogged () );
  }

  private IEnumerator LoadTopicMgr()
	{
		// Topics come from the downloaded config; on a new version, old bundles are deleted by
		// version code before unused downloader assets are cleaned.
		TopicMgr.instantiate(ConfigJSONReader.getTopics());
		if(new_app_version)
		{
			AutomatedAssetBundleDestroy.DeleteOldBundles(ContextAPI.versionCode);
		}
		ResourcesMgr.instance.CleanDownloaderManagerUnusedAssets();
		yield return 0;
	}

	/// <summary>
	/// Subscribers go straight to online mode with the internet flag off and see no dialog. Others
	/// get the offline dialog: declining online continues offline the same way, while accepting
	/// retries the downloads, which can lead back here if the results are still empty.
	/// </summary>
	private void OfflineCanLogin()
	{
	  SubscriptionController.Create();
	  DebugSystem.Log ("I can log in offline"); 
	  Offline.SendLoginOffline();
	  
	  if (RalrezoManager.GetInstance().user.Subscribed)
	  {
		  //Turn off internet, ypu are suscribed
		  NetworkMgr.GetInstance().SetInternetConnection(false);
		  StartCoroutine(OnlineMode());
	  }
	  else
	  {
		  offlineController.Show((bool online_active) =>
		  {
				if (!online_active)
				{
					NetworkMgr.GetInstance().SetInternetConnection(false);
					StartCoroutine(OnlineMode());
				}
				else
				{
					StartCoroutine(RetryDownloadConfigAndLocalization());
				}
			}
		  );
	  }
	  
	}

	/// <summary>
	/// A still-offline answer from the no-internet dialog does nothing further; any other answer
	/// retries the downloads.
	/// </summary>
	private void OfflineNoLogin()
	{
		offlineController.ShowNoInternet((bool _still_offline) =>
		{
			if (_still_offline) return;
			StartCoroutine(RetryDownloadConfigAndLocalization());
		}
		);
	}
	/// <summary>
	/// Alternates between dialog and download: empty results go back to the offline dialog that
	/// matches the current state, while a full set switches the state to ONLINE and runs online
	/// mode. Each round clears the download flags again first.
	/// </summary>
	private IEnumerator RetryDownloadConfigAndLocalization ()
	{
		DownloadConfigAndLocalization(true);
		yield return StartCoroutine(WaitForConfigAndLanguage());
		if (ConfigJSONReader.getInstance().IsEmpty() || LocalizationJSONReader.getInstance().IsEmpty())
		{
			if (m_offline_state == OFFLINE_STATES.OFFLINE_CAN_LOGIN)
			{
				OfflineCanLogin();
			}
			else
			{
				OfflineNoLogin();
			}
		}
		else
		{
			m_offline_state = OFFLINE_STATES.ONLINE;
			StartCoroutine(OnlineMode());
		}
	}

	private IEnumerator RestoreSession()
	{
		// Null marks the request as pending for the wait loop below and for CalculateNextScene.
		m_sessionRestored = null;

		onResultRequest onCreateChild = (bool success, string txt, int[] errors) =>
		{
			m_sessionRestored = success;
			if (success)
			{
				RalrezoManager.GetInstance().user.loadCurrentChild();
			}
		};

		// On success with no children, an anonymous child is created and the flag takes that
		// call's result; otherwise the session result is final.
		onResultRequest restoreSessionResponse = (bool success, string txt, int[] errors) => 
		{
			if (!RalrezoManager.GetInstance().user.hasChildren() && success )
			{
				RalrezoAPI.getInstance().CreateChild(RalrezoManager.GetInstance().user, Child.getAnonymousChild(), onCreateChild);
			}
			else
			{
				m_sessionRestored = success;
			}
		};

		// Offline states skip the server and m_sessionRestored stays null; CalculateNextScene only
		// waits on it when a connection is reported, which the offline paths switch off.
		if (m_offline_state == OFFLINE_STATES.ONLINE)
		{
			RalrezoAPI.getInstance().RenovateSession( restoreSessionResponse );

			while (m_sessionRestored == null)
			{
				yield return new WaitForSeconds(TIME_WAIT_WHILE);
			}

			// A failed restore falls back to Facebook login when a Facebook session exists, and
			// that login may set the flag again.
			if (m_sessionRestored == false && FBManager.isLogged())
			{
				yield return StartCoroutine(LoginWithFacebook());
			}
		}

		RalrezoManager.GetInstance().user.SaveAttributionData();
		RalrezoManager.GetInstance().user.calculateExperimentID();
	}

	/// <summary>
	/// Returns true when the installed version is at least the configured minimum; e.g. minimum 3.2
	/// against installed 3.2.5 passes, as the loop ends after equal parts and extra installed parts
	/// are never read. On failure it shows the download canvas and reports the forced update; a
	/// missing minimum is logged and allowed.
	/// </summary>
	private bool CheckMinimumVersion()
	{
		bool load = true;

		string ver_force = ConfigJSONReader.MinimunVersion.ToString("version","");
		if (!string.IsNullOrEmpty(ver_force))
		{
			string ver_actual = ContextAPI.versionCode;
			string[] ver_arr_force = ver_force.Split(".".ToCharArray());
			string[] ver_arr_actual = ver_actual.Split(".".ToCharArray());
			// Parts are compared left to right: required 2.10 against installed 2.9 blocks, as 10
			// beats 9 numerically. Missing installed parts count as zero, and every
			// part must be an integer or it throws.
			for (int i = 0; i < ver_arr_force.Length; i++)
			{
				int ver_force_tmp = int.Parse(ver_arr_force[i]);
				int ver_actual_tmp = i < ver_arr_actual.Length ? int.Parse(ver_arr_actual[i]) : 0;

				if (ver_force_tmp > ver_actual_tmp) {
					load = false;
					break;
				}
				else if (ver_actual_tmp > ver_force_tmp)
				{
					load = true;
					break;
				}
			}

			if (!load) {
				enableDownloadVersionCanvas ();
				ForceUpdate.ForceUpdateDisplay(ver_force);
			}
		}
		else
		{
			load = true;
			DebugSystem.LogError("CheckMinimumVersion", "There is no minimum version defined in Config");
		}

		return load;
	}

	/// <summary>
	/// Logs in with the saved Facebook token and anonymous id and waits for the reply. When
	/// FBManager.userAllreadyLogged is true the session counts as restored, and an anonymous child
	/// is created if none exists; otherwise the saved child is created, the post-onboarding flow is
	/// forced and the flag set false so onboarding shows. A failed login leaves m_sessionRestored
	/// unchanged and only reports the signup failure.
	/// </summary>
	private IEnumerator LoginWithFacebook()
	{
		bool responseFromServer = false;

		onResultRequest onCreateChild = (bool success, string txt, int[] errors) =>
		{
			if (success)
			{
				RalrezoManager.GetInstance().user.loadCurrentChild();
			}
		};

		onResultRequest loginResponse = (bool success, string txt, int[] errors) => 
		{
			string entry_point = "automatic_fb_login";

			if (success)
			{
				if (FBManager.userAllreadyLogged())
				{
					if (!RalrezoManager.GetInstance().user.hasChildren() && success )
					{
						RalrezoAPI.getInstance ().CreateChild(RalrezoManager.GetInstance().user, Child.getAnonymousChild(), onCreateChild);
					}
					m_sessionRestored = success;
					OnBoardingLogin.SendLoginResult("fb", "true", "fb", "", entry_point);
				}
				else
				{
					Child child = FBManager.getSavedChild();
					RalrezoAPI.getInstance().CreateChild(RalrezoManager.GetInstance().user, child, onCreateChild);
					OnBoardingManager.ForceFlow = Flow.PostOnBoarding;

					m_sessionRestored = false;
					OnBoardingSignup.SendSignupResult("fb", "true", entry_point);
				}
			} else {
				OnBoardingSignup.SendSignupResult("fb", "false", entry_point, OnBoardingHelper.ServerResponseToString(errors, false));
			}
			responseFromServer = true;
		};

		string anonymousID = FBManager.getSavedAnonymousID();

		DebugSystem.Log("login called");
		RalrezoAPI.getInstance().LoginWithFb(FBManager.getAuthToken(), anonymousID, loginResponse);
		while (!responseFromServer)
		{
			yield return new WaitForSeconds(TIME_WAIT_WHILE);
		}
	}

	/// <summary>
	/// With a connection, a restored session goes home unless the user is unsubscribed and the
	/// ShowPostOnboarding pref is "True", which forces the EID243 or post-onboarding flow; an
	/// unrestored session shows onboarding. Without a connection it always goes home.
	/// </summary>
	private IEnumerator CalculateNextScene()
	{
		bool load_home = true;
		m_showOnBoarding = false;
		if (NetworkMgr.GetInstance().HasInternetConnection())
		{
			while (m_sessionRestored == null)
			{
				yield return new WaitForSeconds(TIME_WAIT_WHILE);
			}

			if (m_sessionRestored == load_home)
			{
				//Si tengo preferencia de mostrar el on boarding, muestro el Post registro
				if (!RalrezoManager.User().Subscribed && PlayerPrefs.GetString("ShowPostOnboarding") == "True")
				{
					if (ExperimentMgr.GetInstance().inExperiment("EID243"))
					{
						OnBoardingManager.ForceFlow = Flow.EID243;
					}
					else
					{
						OnBoardingManager.ForceFlow = Flow.PostOnBoarding;
					}
					
					m_showOnBoarding = true;
				}
			}
			else
			{
				m_showOnBoarding = true;
			}
		}

		if(m_showOnBoarding)
		{
			SceneManager.LoadScene("Onboarding");
        }
        else
        {
			AppController.GetInstance().LoadHomeScene();
        }
		yield return 0;
	}

	#endregion
}
