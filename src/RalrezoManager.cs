/*
 * Keeps the app-wide singleton that creates the user, the request manager and the event system,
 * and tracks analytics sessions across pauses. Awake sets up the first instance and destroys any
 * duplicate. Update then drives RalrezoEventMgr and the request manager's CheckRequests each
 * frame. Pausing or destroying ends the session, flushes events to disk and records when the app
 * went inactive. On resume, a short absence restores the same session, while a long one renews it
 * with the server. The class also loads GAF animation assets from the gaf bundle and looks up raw
 * lesson data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GAF.Assets;
using GAFInternal.Assets;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Class that contains all and perform a coordination functions with RalrezoRequest and UserModel.
/// </summary>
public class RalrezoManager : MonoBehaviour {
    /// <summary>
    /// Absence in minutes beyond which a resumed app renews the session with the server instead of
    /// restoring it.
    /// </summary>
    private const float INACTIVITY_MINUTES = 5f;

    private static RalrezoManager m_manager;
	[HideInInspector] public User user;
	[HideInInspector] public RalrezoRequestMgr ralrezoRequestMgr;
	
	public bool activeUser; 
	
	// For now, list is in raw format
	public List<Hashtable> m_lessonsRaw;
	
	public int m_lastTile = -1;
	
	public int LastTile { get { return m_lastTile; } set { m_lastTile = value;} }
	private int m_seed = -1;
	/// <summary>
	/// Set on first read from the current tick count truncated to int, then fixed for the rest of
	/// the run.
	/// </summary>
	public int Seed { get { if (m_seed == -1) { m_seed = (int) System.DateTime.Now.Ticks; DebugSystem.Log("World Seed: " + m_seed);} return m_seed; } }
	
	/// <summary>
	/// UTC ticks of the moment the session stopped; -1 means there is no stop to resume from.
	/// </summary>
	private long timeInactiveApp = -1;
	private long timeStartSession = -1;
	private bool sessionStarted = false;

	private SubscriptionSource m_subscriptionSource = SubscriptionSource.cover;
	public SubscriptionSource subscriptionSource { get { return m_subscriptionSource; } set { m_subscriptionSource = value; } }
	
	public enum SubscriptionSource{
		cover, 
		world, 
		curriculum, 
		curriculumLesson, 
		deepLink, 
		lesson
	}
	
	void Awake() {
		if (m_manager == null) {
			m_manager = this;
			// Kept across scene loads, so the session state and event queues outlive scene
			// changes.
			DontDestroyOnLoad(m_manager.gameObject);
			Application.targetFrameRate = 60;
			
			ContextAPI.Init();
			RalrezoAPI.Initialize();
			user = new User ();
			RalrezoEventMgr.Initialize ();
			ralrezoRequestMgr = new RalrezoRequestMgr();
			
		}
		else if (this != m_manager) {
			// Any later copy destroys itself, keeping the first instance.
			Destroy (gameObject);
		}
	}
	
	public static RalrezoManager GetInstance(){
		return m_manager;
	}
	
	public static User User()
	{
		return m_manager.user;
	}

	public static void RunOnMainThread(IBaseCallback cb){
		// Callbacks are queued on the request manager, which Update drives through CheckRequests.
		m_manager.ralrezoRequestMgr.AddCallback(cb);
	}

	public static void RunOnMainThread(Action cb){
		// A thread that answers after the manager is gone (the app shut down) has no queue to reach.
		if (m_manager == null) return;
		BaseCallback cbk = new BaseCallback(cb);
		m_manager.ralrezoRequestMgr.AddCallback(cbk);
	}

	void Update(){
		RalrezoEventMgr.Update(Time.deltaTime);
		ralrezoRequestMgr.CheckRequests();
	}

	void OnDestroy(){
		stopSession();
		RalrezoEventMgr.ForceSave();
	}

	void OnApplicationPause(bool pauseStatus){
		if (pauseStatus){
			stopSession();
			RalrezoEventMgr.ForceSave();
		}
		else {
			if (timeInactiveApp != -1)
				StartCoroutine(renovateFromSuspension());
		}
	}

	IEnumerator renovateFromSuspension()
	{
		// timeInactiveApp holds UtcNow ticks, so the rebuilt DateTime is the moment of stopping.
		// Clearing it here stops a second resume from repeating the check.
		TimeSpan diff = DateTime.UtcNow - new DateTime(timeInactiveApp);
		timeInactiveApp = -1;

		DebugSystem.Log("INACTIVITY TIME: " + diff.TotalMinutes);
		
		// A short absence, such as 3 minutes, or an anonymous user keeps the current session id
		// and sends a restore event after one frame.
		if (diff.TotalMinutes < INACTIVITY_MINUTES || user.anonym) {
			yield return new WaitForEndOfFrame();
			restoreSession();
			yield break;
		}
		
		DebugSystem.Log("RENOVATE SESSION IN SERVER");

		// Renovate the session from server.
		bool renovated = false;
		bool finished = false;
		RalrezoAPI.getInstance().RenovateSession(delegate(bool result, string response, int[] errors) {
			finished = true;
			renovated = result;
		});
		
		// Polls once per frame until the server callback sets finished.
		while(!finished) {
			yield return new WaitForEndOfFrame();
        }
		
		// Starts a new session whether or not renewal succeeded, so a fresh session id and a
		// position reset follow.
		startSession();

		// No internet connection?
		if (!NetworkMgr.GetInstance().HasInternetConnection()) {
			OfflineModeController.GetInstance().Show(delegate(bool success) {
				// We lost the internet connection and the session is no longer valid? Back to the login screen.
				if (!renovated && NetworkMgr.GetInstance().HasInternetConnection()) {
					SceneManager.LoadScene("Onboarding");
				}
			});
		}
		
		// Renewal failed while online, so the user returns to the Onboarding scene. When offline,
		// the dialog's callback re-checks the same condition.
		if (!renovated && NetworkMgr.GetInstance().HasInternetConnection()) {
			SceneManager.LoadScene("Onboarding");
		}
	}
	
	public Hashtable getLessonInfoRaw(string str)
	{
		// Linear search on the "id" entry; returns null when no lesson matches.
		for (int i = 0; i < m_lessonsRaw.Count; i ++) 
		{
			string id = m_lessonsRaw[i]["id"].ToString();
			if (id == str)
			{
				return m_lessonsRaw[i];
			}
		}
		
		return null;
	}
	
	public void giveMeAnimationMovieClip(GameObject gameObject, string m_nameAsset){
		if (ResourcesMgr.instance.GetBundle(Belsadex.Bravetor.Model.Bundle.Type.gaf) != null){
			GAFAnimationAsset asset = ResourcesMgr.instance.LoadFromBundle<GAFAnimationAsset>(m_nameAsset, Belsadex.Bravetor.Model.Bundle.Type.gaf);	
			GAF.Core.GAFBakedMovieClip newGAFClip = gameObject.GetComponent <GAF.Core.GAFBakedMovieClip>();
			newGAFClip.initialize (asset);
			newGAFClip.usePlaceholder = false;
			// Picks the last scale factor, or the one before it on screens at most 1024 px wide
			// when more than one exists. With three factors, csf is 3, or 2 on a narrow screen.
			newGAFClip.settings.csf = newGAFClip.asset.csfs.Count;
			if (newGAFClip.asset.csfs.Count > 1 && Screen.width <= 1024)
			{
				newGAFClip.settings.csf = newGAFClip.asset.csfs.Count - 1;
			}
			newGAFClip.reload ();
			newGAFClip.setDefaultSequence(true);
		}
	}
	
	public void giveMeAnimationAnimator(GameObject gameObject, string m_nameAsset){
		if (ResourcesMgr.instance.GetBundle(Belsadex.Bravetor.Model.Bundle.Type.gaf) != null){
			GAFAnimationAsset asset = ResourcesMgr.instance.LoadFromBundle<GAFAnimationAsset>(m_nameAsset, Belsadex.Bravetor.Model.Bundle.Type.gaf);	
			
			if (asset == null)				
				DebugSystem.LogError("Bundle_MissingAsset","Missing in the bundle -> " + m_nameAsset); 
			
			GAF.Core.GAFBakedAnimator newGAFClip = gameObject.GetComponent <GAF.Core.GAFBakedAnimator>();
			newGAFClip.initialize (asset);
			newGAFClip.usePlaceholder = false;
			newGAFClip.settings.csf = newGAFClip.asset.csfs.Count;
			if (newGAFClip.asset.csfs.Count > 1 && Screen.width <= 1024)
			{
				newGAFClip.settings.csf = newGAFClip.asset.csfs.Count - 1;
			}
			newGAFClip.reload ();
		}
	}
	
	public GAFTexturesResourceInternal getResourceAnimation(string _ResourceName){
		GAFTexturesResourceInternal gafTextureBundle = null;

		// Appends ".asset" only when the name does not already contain it.
		if (!_ResourceName.Contains(".asset"))
		{
			_ResourceName += ".asset";
		}
		
		if (ResourcesMgr.instance.GetBundle(Belsadex.Bravetor.Model.Bundle.Type.gaf) != null){
			gafTextureBundle = ResourcesMgr.instance.LoadFromBundle<GAFTexturesResourceInternal>(_ResourceName, Belsadex.Bravetor.Model.Bundle.Type.gaf);
		}

		if (gafTextureBundle == null){
			DebugSystem.LogError("Bundle_MissingAsset","Missing in the bundle -> " + _ResourceName); 
		}


		return gafTextureBundle;
	}
	
	public long formatTime(long time)
	{
		// Converts ticks to whole seconds, truncating: 25,000,000 ticks is 2.5 s and gives 2.
		TimeSpan t = new TimeSpan(time);
		return (long)t.TotalSeconds;
	}

	public void startSession()
	{
		// Guarded by sessionStarted, so repeated calls start only one session. It also resets
		// event positions to 1.
		if (!sessionStarted){
			GetInstance().user.GenerateNewSessionID();
			DebugSystem.Log("START SESSION");
			timeStartSession = System.DateTime.UtcNow.Ticks;
			sessionStarted = true;
			RalrezoEventMgr.resetPositionEvent();
			Belsadex.Bravetor.Analytics.Events.SessionEvents.SendSessionStart();
		}
	}
	
	public void restoreSession()
	{
		if (!sessionStarted){
			DebugSystem.Log("RENOVATE SESSION");
			timeStartSession = System.DateTime.UtcNow.Ticks;
			sessionStarted = true;

			Belsadex.Bravetor.Analytics.Events.SessionEvents.SendSessionRestore();
		}
	}

	public void stopSession()
	{
		if(sessionStarted){
			// No end event is sent in logoScene. Both other branches send it; the first also logs
			// that a lesson or loading screen was active.
			if (SceneManager.GetActiveScene().name != "logoScene")
			{
				GameObject goGame = GameObject.Find("GameManager");
				
				if (goGame || SceneManager.GetActiveScene().name == "LoadingScreen")
				{
					DebugSystem.Log("Stop Session in the middle of a Lesson or Loading Screen");
					
					sendEndSessionEvent();
				}
				else
					sendEndSessionEvent();
			}
		}
	}
	
	private void sendEndSessionEvent()
	{
		DebugSystem.Log("STOP SESSION");
		DateTime lastSessionTime = new DateTime(timeStartSession);
		TimeSpan elapsed = DateTime.UtcNow - lastSessionTime;
		double duration = formatTime(elapsed.Ticks);

		Belsadex.Bravetor.Analytics.Events.SessionEvents.SendSessionStop(duration.ToString());
		
		timeStartSession = -1; 
		// Records when the app went inactive, for renovateFromSuspension, and allows the next
		// start or restore.
		timeInactiveApp = DateTime.UtcNow.Ticks;
		sessionStarted = false;

		DebugSystem.Log("DURATION: " + duration); 
    }
}
