/*
 * Referral screen created from a Resources prefab and registered with UIMgr. TryCreate keeps a
 * counter in PlayerPrefs so the screen appears on every timesToShow-th call, with timesToShow
 * taken from the referral feature config. Facebook, WhatsApp and a generic Android send intent
 * each share a link built from localized text, config and the user ID. The Facebook and WhatsApp
 * paths then close the screen, which logs exit and destroys the registered controller's object.
 * The static OnCreate and OnDestroy events let other code react to the screen opening and closing.
 */
using UnityEngine;
using Belsadex.Bravetor.Analytics;
using Belsadex.Bravetor.Core.Audio;

using Facebook.Unity;

public class ReferralControllerOld : MonoBehaviour
{
  public delegate void OnCreateDelegate();
  public delegate void OnDestroyDelegate();

  public static event OnCreateDelegate OnCreate;
  public static event OnDestroyDelegate OnDestroy;

  private bool shareSomething;

  #region MonoBehaviour

  void Start()
  {
    // Registers OnDone as the back action; closeScreen removes it again.
    AppController.AddBack(OnDone);
  }

  #endregion

  private static string screenPath = "Interface/Referral/Referral";
  private static string playerPrefTimes = "referal_screen_times";

  public static bool TryCreate(string source = "")
  {
    // With timesToShow 3, stored counts 0, 1 and 2 give false, false and true, and the counter
    // wraps 1, 2, 0. With timesToShow 0 or 1, the screen shows on every call and 0 is stored.
    int times_called = PlayerPrefs.GetInt(playerPrefTimes, 0);
    int times_to_show = ConfigJSONReader.getFeature("referral")
      .ToInt("timesToShow", 0);

    bool created = times_called >= times_to_show - 1;

    if (created)
    {
      Create(source, string.Empty);
    }

    times_called = times_to_show > 0 ? (times_called + 1) % times_to_show : 0; // 0 <= times_called < times_to_show
    PlayerPrefs.SetInt(playerPrefTimes, times_called);

    return created;
  }

  public static void Create(string source = "", string feature = "")
  {
    Events.Referral.SendReferralEnter(source, feature);
    // The prefab has to carry a ReferralControllerOld component, which is registered here so that
    // Destroy can find it later.
    var prefab = ResourcesMgr.instance.LoadFromResources<GameObject>(screenPath);
    GameObject go = GameObject.Instantiate(prefab);
    ReferralControllerOld controller = go.GetComponent<ReferralControllerOld>();
    UIMgr.GetInstance().AddController<ReferralControllerOld>(controller);
    
    if (OnCreate != null) 
    {
      OnCreate();
    }
  }

  /// <summary>
  /// Destroys whichever controller UIMgr has registered, then unregisters it and raises OnDestroy.
  /// </summary>
  public static void Destroy()
  {
    GameObject.Destroy(UIMgr.GetInstance().GetController<ReferralControllerOld>().gameObject);
    UIMgr.GetInstance().RemoveController<ReferralControllerOld>();

    if (OnDestroy != null) 
    {
      OnDestroy();
    }
  }

  public void OnShareFacebook ()
  {
    // The share event is sent before the SDK is ready and before the share happens.
    Events.Referral.SendShareSent("fb", "i'm old");

    // Initializes the Facebook SDK on first use and shares from its callback. If initialization
    // fails, only a log line is written and the screen stays open.
    if (!FB.IsInitialized)
    {
      // Initialize the Facebook SDK
      FB.Init(() => {
        if (FB.IsInitialized) 
        {
          FB.ActivateApp();
          ShareOnFacebook();
        } 
        else 
        {
          DebugSystem.Log("Failed to Initialize the Facebook SDK");
        }
      });
    } 
    else 
    {
      ShareOnFacebook();
    }
  }

  void ShareOnFacebook()
  {
    // The link is the localized prefix, the configured shareFBLink and the user ID, joined with no
    // separator.
    string rewardURL = Localization.GetText("referral.shareFBLink");
    rewardURL += ConfigJSONReader.getFeature("referral").ToString("shareFBLink", string.Empty);
    rewardURL += RalrezoManager.GetInstance().user.id;

    // ShareCallback runs after the share dialog, whatever its outcome.
    FB.ShareLink(
      new System.Uri(rewardURL), 
      Localization.GetText("referral.shareFBTitle"), 
      Localization.GetText("referral.shareFBBody"), 
      new System.Uri(ConfigJSONReader.getFeature("referral").ToString("shareFBImage", string.Empty)), 
      ShareCallback
    );
  }

  /// <summary>
  /// Callback triggered after a user shares a link to Facebook.
  /// </summary>
  /// <param name="result">Result.</param>
  private void ShareCallback (IShareResult result)
  {
    if (result.Cancelled || !string.IsNullOrEmpty(result.Error)) {
      UnityEngine.Debug.Log ("ShareLink Error: "+result.Error);
    } else if (!string.IsNullOrEmpty(result.PostId)) {
      UnityEngine.Debug.Log (result.PostId);
    } else {
      UnityEngine.Debug.Log ("ShareLink success!");
    }

    // Every outcome, including cancel or error, counts as shared and closes the screen.
    shareSomething = true;
    closeScreen();
  }

  public void OnShareWhatsapp ()
  {
    Events.Referral.SendShareSent("whatsapp", "i'm old");

    string rewardURL = Localization.GetText("referral.shareWSLink");
    rewardURL += ConfigJSONReader.getFeature("referral").ToString("shareWSLink", string.Empty);
    rewardURL += RalrezoManager.GetInstance().user.id;

    string whatsappURL = WWW.EscapeURL(rewardURL);
    Application.OpenURL("whatsapp://send?text=" + whatsappURL); 
    shareSomething = true;
    closeScreen(); 
  }

  public bool IsWhatsappEnabled()
  {
    return AppInstalled.IsAppInstalled("whatsapp://", "com.whatsapp");
  }

  public void OnOtherShare()
  {
    Events.Referral.SendShareSent("other", "i'm old");

    string rewardURL = Localization.GetText("referral.shareOtherLink");
    rewardURL += ConfigJSONReader.getFeature("referral").ToString("shareOtherLink", string.Empty);
    rewardURL += RalrezoManager.GetInstance().user.id;

    AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
    AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

    intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
    intentObject.Call<AndroidJavaObject>("setType", "text/plain");
    intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "SUBJECT");
    intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), rewardURL);



    AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

    // Opens the Android share sheet; on this path the screen stays open.
    currentActivity.Call("startActivity", intentObject);

    shareSomething = true;
  }

  /// <summary>
  /// Exits the referral screen.
  /// </summary>
  public void OnDone()
  {
    AudioEngine.Sound("Referral/Button", "Button", string.Empty)
          .SetFormat(AudioFormat.aif)
          .Play(true);

    AppController.RemoveBack(OnDone);
    closeScreen();
  }

  /// <summary>
  /// Shared teardown for OnDone and the Facebook and WhatsApp paths: it removes the back action,
  /// logs exit with the share flag, then destroys the screen.
  /// </summary>
  private void closeScreen()
  {
    AppController.RemoveBack(OnDone);
    Events.Referral.Exit(shareSomething, "i'm old", string.Empty);
    Destroy();
  }
}
