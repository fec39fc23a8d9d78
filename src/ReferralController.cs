/*
 * Referral popup loaded as an additive scene. The static TryCreate and Create store the analytics
 * source and feature in static fields and load the scene. On Start, the scene's controller logs
 * entry, registers itself with UIMgr, raises OnCreate, picks the rewarded or non-rewarded canvas,
 * enables share buttons from ReferralMgr and hooks the back action. Share buttons delegate to
 * ReferralShare and mark that something was shared. The back action undoes the registration, logs
 * exit with that flag, raises OnDestroy and refreshes the current user.
 */
using UnityEngine;
using Belsadex.Bravetor.Analytics;
using Belsadex.Bravetor.Core.Audio;
using UnityEngine.SceneManagement;


 public class ReferralController : MonoBehaviour
  {
    public delegate void OnCreateDelegate();
    public delegate void OnDestroyDelegate();

    private const string SCENE_NAME = "Referral";

    public static event OnCreateDelegate OnCreate;
    public static event OnDestroyDelegate OnDestroy;

    /// <summary>
    /// Static so the values passed to Create are still there when the newly loaded scene's instance
    /// reads them in Start; a later Create overwrites them.
    /// </summary>
    private static string eventSource;
    private static string eventFeature;

    public string Source { get { return eventSource; } }
    public string Feature { get { return eventFeature; } }

    public ReferralComponents components;
    public ReferralShare share;
    /// <summary>
    /// Set by any share tap, even if the share is then cancelled, and reported in the exit event.
    /// </summary>
    [HideInInspector] private bool shareSomething;
    private ReferralMgr m_manager;
    static onResultRequest aar;

    bool?[] signalsAnimation = new bool?[4];
    
    #region Events

    public void OnMailClick()
    {
      shareSomething = true;
      share.ShareOnMail();
    }

    public void OnFacebookClick()
    {
      shareSomething = true;
      share.ShareOnFacebook();
    }

    public void OnWhatsAppClick()
    {
      shareSomething = true;
      share.ShareOnWhatsApp();
    }

    public void OnOtherClick()
    {
      shareSomething = true;
      share.ShareOnOther();
    }

    public void OnBackClick()
    {
      // Teardown mirrors Start and Create: it unloads the scene, unregisters the controller and
      // the back handler, then logs exit and closes the popup set in Create.
      SceneManager.UnloadScene(SCENE_NAME);
      UIMgr.GetInstance().RemoveController<ReferralController>();
      AppController.RemoveBack(OnBackClick);
      Events.Referral.Exit(shareSomething, eventSource, eventFeature);
      UIMgr.GetInstance().ClosePopup();
     
      if (OnDestroy != null) 
      {
        OnDestroy();
      }

      // The user is refreshed after leaving, and the result is only logged.
      RefreshUser();
    }

    #endregion

    private static string screenPath = "Interface/Referral/Referral";
    private static string playerPrefTimes = "referal_screen_times";

    #region MonoBehaviour

    void Start()
    {
      m_manager = ReferralMgr.GetInstance();

      Setup();
      SetUI();
      InitializeButtons();

      AppController.AddBack(OnBackClick);
    }

    void RefreshUser()
    {
      RalrezoAPI.getInstance().GetCurrentUser(delegate (bool success, string txt, int[] errors)
      {
        if (success) 
        {
          DebugSystem.Log("Current User Refreshed");
        }
        else
        {
          DebugSystem.LogError("MultiProfile Error", "Can't refresh user info");
        }
      });
    }

    #endregion
    #region public

    /// <summary>
    /// ReferralMgr.ShouldShow alone decides whether the popup is created, and its answer is
    /// returned to the caller.
    /// </summary>
    public static bool TryCreate(string source = "", string feature = "")
    {
      var shouldShow = ReferralMgr.GetInstance().ShouldShow();

      if (shouldShow)
      {
        Create(source, feature);
      }

      return shouldShow;
    }

    public static void Create(string source = "", string feature = "")
    {
      eventSource = source;
      eventFeature = feature;
      // The additive load keeps the current scene loaded; the new instance picks up source and
      // feature in Start.
      SceneManager.LoadScene(SCENE_NAME, LoadSceneMode.Additive);
      UIMgr.GetInstance().CurrentPopup = UIPopupName.Referral;
    }

    #endregion
    #region private

    /// <summary>
    /// Must run after Create has set the static source and feature, which the enter event reads.
    /// </summary>
    void Setup()
    {
      Events.Referral.SendReferralEnter(eventSource, eventFeature);
      UIMgr.GetInstance().AddController<ReferralController>(this);

      if (OnCreate != null) 
      {
        OnCreate();
      }
    }

    void SetUI()
    {
      // A null reward selects the non-rewarded canvas; SetRewardedUI fetches the reward again on
      // its own.
      var currentReward = m_manager.CurrentReward();

      if (currentReward == null)
        SetNonRewardedUI();
      else
        SetRewardedUI();
    }

    void SetNonRewardedUI()
    {
      SetCanvasGroup(components.canvasNoRewarded, true);
      SetCanvasGroup(components.canvasRewarded, false);
    }

    void SetRewardedUI()
    {
      SetCanvasGroup(components.canvasNoRewarded, false);
      SetCanvasGroup(components.canvasRewarded, true);

      var currentReward = m_manager.CurrentReward();
      var currentPromo = m_manager.CurrentPromotionRewarded();
      // Whole days until expiry, floored at 0 for the slider. An expiry 10 days after today gives
      // 10, and one 3 days before today gives a difference of -3 and 0 days left.
      var diffDays = currentReward.ExpirationAt.Subtract(System.DateTime.Today);
      var daysLeft = (int) Mathf.Clamp(diffDays.Days, 0, Mathf.Infinity);
      var duration = m_manager.ParseDuration(currentPromo.duration);
      var totalDays = 0;

      // The slider maximum is the promotion length in days, using 365-day years and 30-day months.
      // For example, amount 2 with Month gives 60; an unmatched duration leaves 0.
      switch (duration)
      {
      case ReferralMgr.Duration.Year:
        totalDays = currentPromo.amount * 365;
        break;
      case ReferralMgr.Duration.Month:
        totalDays = currentPromo.amount * 30;
        break;
      case ReferralMgr.Duration.Week:
        totalDays = currentPromo.amount * 7;
        break;
      case ReferralMgr.Duration.Day:
        totalDays = currentPromo.amount;
        break;
      }

      string sliderText = string.Empty;

      // With no days left the expired text is used. Its #TIME# value is the raw day difference,
      // which can be negative.
      if (daysLeft == 0) //el premio expiró ya
      {
        sliderText = Localization.GetText("referralV3.sliderNoTimeLeftText"); 
        sliderText = sliderText.Replace("#TIME#", diffDays.Days.ToString());
      } 
      else
      {
        sliderText = Localization.GetText("referralV3.sliderText"); 
        sliderText = sliderText.Replace("#TIME#", diffDays.Days.ToString());

      }

      components.sliderText.text = sliderText;

      // The maximum is set before the value so that the value is not clamped against the previous
      // maximum.
      components.daysLeftSlider.maxValue = totalDays;
      components.daysLeftSlider.value = daysLeft;

    }

    /// <summary>
    /// Hides or shows a group fully, also switching raycast blocking and interaction so a hidden
    /// canvas cannot catch taps.
    /// </summary>
    void SetCanvasGroup(CanvasGroup canvasGroup, bool enabled)
    {
      if (enabled)
      {
        canvasGroup.alpha = 1f;
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;
      }
      else
      {
        canvasGroup.alpha = 0f;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
      }
    }

    /// <summary>
    /// Both button sets get the same visibility from ReferralMgr's per-channel flags, and WhatsApp
    /// also needs the app installed.
    /// </summary>
    void InitializeButtons()
    {
      components.noRewardedButtons.buttonEmail.SetActive(m_manager.ButtonEnabled("email"));
      components.noRewardedButtons.buttonFacebook.SetActive(m_manager.ButtonEnabled("facebook"));
      components.noRewardedButtons.buttonWhatsApp.SetActive(m_manager.ButtonEnabled("whatsapp") && share.IsWhatsappEnabled());
      components.noRewardedButtons.buttonOther.SetActive(m_manager.ButtonEnabled("other"));

      components.rewardedButtons.buttonEmail.SetActive(m_manager.ButtonEnabled("email"));
      components.rewardedButtons.buttonFacebook.SetActive(m_manager.ButtonEnabled("facebook"));
      components.rewardedButtons.buttonWhatsApp.SetActive(m_manager.ButtonEnabled("whatsapp") && share.IsWhatsappEnabled());
      components.rewardedButtons.buttonOther.SetActive(m_manager.ButtonEnabled("other"));

    }

    #endregion
  }
