/*
 * Base for the single home screen controller: Awake registers the first instance with UIMgr, and
 * any later copy shows that instance and destroys itself. Start runs a fixed setup sequence and
 * subscribes to network, subscription, deep-link and push events, and Destroy removes those
 * subscriptions and unregisters the controller. Subclasses supply Setup, RefreshUI, the enter
 * event and deep-link handling, and several outside events end in RefreshUI. The class also owns
 * the playlist control panel and decides whether an activity is playable.
 */
using DG.Tweening;
using Belsadex.Bravetor.Core.Audio;
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class IHome : MonoBehaviour
{
    public delegate void OnSetupDelegate(bool firstInit);
    public delegate void OnShowDelegate();

    [Header("Canvas")]
    public Canvas canvas;
    [Header("Playlist Controls")]
    public GameObject playlistControl;
    public CanvasGroup playlistControlPlayback;
    public Button playlistSkipButton;

    public event OnSetupDelegate OnSetup;
    public event OnShowDelegate OnShow;

    protected static readonly string KEY_PLAYERPREFS_CHECK_PURCHASES = "re_check_purchases";

    protected bool m_isDestroying = false;

    /// <summary>
    /// Static, so it is shared by all instances: it is true only during the Start of the first home
    /// created in the process, and it is passed to OnSetup listeners.
    /// </summary>
    protected static bool m_firstInit = true;

    public abstract void RefreshUI();
    public abstract ActivityInterface GetCurrentActivity();
    protected abstract void Setup();
    protected abstract void SendEnterEvent();
    protected abstract void RunDeepLink();

    private void Awake()
    {
        IHome controller = UIMgr.GetInstance().GetController<IHome>();
        // Only the first instance registers; a duplicate brings the registered one back into view
        // and removes its own GameObject before any setup runs.
        if (controller == null)
        {
            UIMgr.GetInstance().AddController<IHome>(this);
        }
        else
        {
            // Show controller already active
            controller.Show();
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(this);
        SetupOnAwake();
    }

    private void Start()
    {
        WaitScreen.Hide();

        AudioEngine.StopAll();

        AppController.GetInstance().appScreen = AppScreen.Home;
        SetupControls();

        // MultiTouch controll
        Input.multiTouchEnabled = true;

        Setup();

        SendEnterEvent();
        SetupEventContext();

        ListenDeepLink();

        ListentPushNotifications();

        // These static events are only unhooked in Destroy(); OnDestroy removes just the playlist
        // control.
        SubscriptionController.OnFinishSuccessful += OnSubscriptionSuccessful;
        NetworkMgr.OnEnterOnline += OnEnterOnline;
        NetworkMgr.OnEnterOffline += OnEnterOffline;

        if (OnSetup != null)
            OnSetup(m_firstInit);

        // Runs after Setup and OnSetup, so a pending deep link is handled against a screen that
        // has finished its own setup.
        DeepLinkMgr.GetInstance().CheckDeeplink(RunDeepLink);

        m_firstInit = false;
    }

    private void OnDestroy()
    {
        DestroyControls();
    }

    public virtual void Show()
    {
        // Rebinds the canvas to the current main camera, because the home survives scene loads,
        // and then hides the playlist controls on every show.
        canvas.worldCamera = Camera.main;

        gameObject.SetActive(true);

        RefreshUI();

        HideControls();

        if (OnShow != null)
            OnShow();
    }

    public void Hide()
    {
        gameObject.SetActive(false);

        // Stop all sounds when hide
        AudioEngine.StopSound("Home_music");
    }

    /// <summary>
    /// Tearing the home down through this method removes the handlers added in Start; Unity's
    /// Destroy only takes effect at the end of the frame, so RemoveController still runs here.
    /// </summary>
    public virtual void Destroy()
    {
        m_isDestroying = true;

        UnlistenDeepLink();
        UnlistenPushNotifications();

        NetworkMgr.OnEnterOnline -= OnEnterOnline;
        NetworkMgr.OnEnterOffline -= OnEnterOffline;

        SubscriptionController.OnFinishSuccessful -= OnSubscriptionSuccessful;

        Destroy(gameObject);

        UIMgr.GetInstance().RemoveController<IHome>();
    }

    public void ShowReferral(string feature = null)
    {
        // Both popups are skipped when another popup is already visible, and nothing retries them
        // later.
        if (!UIMgr.GetInstance().IsPopupVisible())
        {
            ReferralController.Create("launcher", feature);
        }
    }

    public void ShowPushNotificationRequest()
    {
        if (!UIMgr.GetInstance().IsPopupVisible())
        {
            NotificationController.TryShow();
        }
    }

#region Controls

    public void ShowControls()
    {
        playlistControl.SetActive(true);
    }

    public void HideControls()
    {
        playlistControl.gameObject.SetActive(false);
    }

    public void ShowButtonAnimation(float endValue, float time)
    {
        // Kills any running fade first; interactable turns on when a fade to 1 starts and off only
        // when a fade to 0 completes, so a fade to 0.5 leaves it unchanged.
        playlistControlPlayback.DOKill();
        playlistControlPlayback.DOFade(endValue, time).OnStart(() =>
        {
            if (endValue == 1)
            {
                playlistControlPlayback.interactable = true;
            }
        }).OnComplete(() =>
        {
            if (endValue == 0)
            {
                playlistControlPlayback.interactable = false;
            }
        });
    }

    public void SetSkipButtonActive(bool active)
    {
        playlistSkipButton.interactable = active;
    }

    private void SetupControls()
    {
        // Kept across scene loads separately from the home itself, which is why DestroyControls
        // removes it explicitly.
        DontDestroyOnLoad(playlistControl);
        HideControls();
    }

    private void DestroyControls()
    {
        Destroy(playlistControl);
    }

    private void OnSubscriptionSuccessful()
    {
        RefreshUI();
    }

    public void ON_PLAYLIST_EXIT()
    {
        ActivityPlaylistMgr.GetInstance().StopActivity();
    }

    public void ON_PLAYLIST_NEXT()
    {
        ActivityPlaylistMgr.GetInstance().SkipActivity();
    }

#endregion

    protected virtual void SetupOnAwake() {}
    protected virtual void SetupEventContext() {}

    private void OnEnterOffline()
    {
        OfflineModeController.GetInstance().Show((online) =>
        {
            RefreshUI();
        });
    }

    private void OnEnterOnline()
    {
        RefreshUI();
    }


#region DeepLink

    private void ListenDeepLink()
    {
        DeepLinkMgr.OnDeeplinkRun += RunDeepLink;
    }

    private void UnlistenDeepLink()
    {
        DeepLinkMgr.OnDeeplinkRun -= RunDeepLink;
    }

#endregion

#region Push Notifications
    private void ListentPushNotifications()
    {
        PushNotificationsMgr.GetInstance().OnPushNotification += ManagePushNotifications;
    }

    private void UnlistenPushNotifications()
    {
        PushNotificationsMgr.GetInstance().OnPushNotification -= ManagePushNotifications;
    }

    private void ManagePushNotifications(System.Collections.Generic.Dictionary<string, object> data)
    {
        // The referral popup is shown only if the current-user request succeeds and the app is
        // still on the home screen; fromReferral must hold text bool.Parse accepts, such as True,
        // or a FormatException is thrown.
        RalrezoAPI.getInstance().GetCurrentUser((bool success, string txt, int[] errors) =>
        {
            if(success)
            {
                AppScreen currentScreen = AppController.GetInstance().appScreen;
                if(currentScreen != AppScreen.Home)
                    return;

                object referralToken;
                if(data.TryGetValue("fromReferral", out referralToken) && bool.Parse(referralToken.ToString()))
                    ShowReferral();
            }
        });
    }

#endregion

    /// <summary>
    /// Ask to check if player has any old Apple Pay/Purchases
    /// <returns>True if ask to show the message of check old purchases</returns>
    /// </summary>
    protected bool TryToCheckPurchases()
    {
        // Returns false without prompting when no products are configured, the prompt was already
        // answered, or the user is subscribed; otherwise it returns true as soon as the prompt is
        // created, before the user answers.
        if (Config.StandaloneData.standalone.IAPProductsToCheck.Length == 0)
            return false;

        if (PlayerPrefs.HasKey(KEY_PLAYERPREFS_CHECK_PURCHASES))
            return false;

        if (RalrezoManager.GetInstance().user.Subscribed)
            return false;

        ConfirmScreen.Create("confirmscreen.chinese.oldpurchases.title", "confirmscreen.chinese.oldpurchases.description", (success, parameters) =>
        {
            // Stored whatever the answer, so the prompt appears at most once per PlayerPrefs
            // store.
            PlayerPrefs.SetString(KEY_PLAYERPREFS_CHECK_PURCHASES, KEY_PLAYERPREFS_CHECK_PURCHASES);
            if (success)
            {
                WaitScreen.Show();

                RalrezoIAP.GetInstance().OnRestore += OnRestorePurchases;

                RalrezoIAP.GetInstance().Restore();
            }
        });

        return true;
    }

    private void OnRestorePurchases(bool success)
    {
        // Hides the wait screen and unhooks itself whatever the restore result, so each restore
        // leaves no handler behind.
        WaitScreen.Hide();

        RalrezoIAP.GetInstance().OnRestore -= OnRestorePurchases;
    }

    public bool IsOldPurchaseGift(ActivityInterface activity)
    {
        // A gift needs both the stored old-purchase key and the activity ID in the activities list
        // of the oldPurchaseLessons feature.
        bool isOldPurchaseGift = PlayerPrefs.HasKey(RalrezoIAP.PLAYERPREFS_KEY_OLD_PURCHASE);
        if (isOldPurchaseGift)
        {
            string[] activitiesGifted = ConfigJSONReader.getFeature("oldPurchaseLessons").ToArray<string>("activities");
            var idActivities = new System.Collections.Generic.List<string>(activitiesGifted);
            isOldPurchaseGift &= idActivities.Contains(activity.ID);
        }
        return isOldPurchaseGift;
    }

    public bool IsActivityPlayable(ActivityInterface activity)
    {
        // Coming-soon and not-enabled activities are not playable, even for subscribers; otherwise
        // any one of subscription, basic-mode allowance or old-purchase gift is enough.
        if(activity.LockType == ActivityInterface.LockedType.COMING_SOON || activity.LockType == ActivityInterface.LockedType.NOT_ENABLED)
            return false;

        bool isSubscribed = RalrezoManager.GetInstance().user.Subscribed;
        bool isOldPurchaseGift = IsOldPurchaseGift(activity);
        return isSubscribed || BasicModeMgr.GetInstance().CanPlayActivity() || isOldPurchaseGift;
    }

}
