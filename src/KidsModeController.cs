/*
 * Runs the kids-mode home screen: it builds an ordered activity list, hands it to a scroll with a
 * history part and an activities part, and reacts to scroll, video, playlist, network, popup and
 * subscription events by switching previews, launching activities and sending analytics. Picking
 * an item in the scroll leads to OnActivitySelected, which starts a video or interactive preview
 * or shows the premium panel. Update advances an autoplay timer that launches the current activity
 * after AUTOPLAY_TIME seconds unless a drag, popup or selection change stops it. Setup makes the
 * event subscriptions that Destroy removes through UnsubscribeEvents, and the static tunables are
 * shared by every instance and may be overwritten from remote config.
 */
using Belsadex.Bravetor.Analytics;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KidsModeController : IHome
{
    [Header("Objects")]
    public GameObject selectImage;

    [Header("Scroll arrows")]
    public Button leftArrow;
    public Button rightArrow;

    [Header("Scripts")]
    public KidsModeActions actions;
    public KidsModeView view;
    public KidsVideoController kidsVideo;
    public KidsModeTutorial tutorial;
    public KidsModeScroll scroll;
    public KidsModeAnimations animations;
    public ChangeScrollButtonController changeScrollButton;

    [Header("Preview Controls")]
    public PreviewModeContent videoMode;
    public PreviewModeContent interactableMode;
    public PreviewModeContent premiumMode;

    /// <summary>
    /// Mirrors which scroll part is showing; only OnScrollChanged changes it, and GetActivitiesMode
    /// reads it.
    /// </summary>
    public enum ActivitiesMode
    {
        Regular, History
    }

    /// <summary>
    /// Gates whether Autoplay adds frame time to timePassed; it starts true, so the timer runs from
    /// the first Update that reaches Autoplay.
    /// </summary>
    private bool countTime = true;

    public ActivitiesMode m_activitiesMode = ActivitiesMode.Regular;
    /// <summary>
    /// Scroll 0 is history and scroll 1 is activities.
    /// </summary>
    private const int ACTIVITIES_SCROLL_INDEX = 1;
    /// <summary>
    /// Besides picking a scroll part, these indexes flip navigation: in the history part the first
    /// and last items swap roles in RefreshArrows, IsFirstActivitySelected and
    /// IsLastActivitySelected.
    /// </summary>
    private const int HISTORY_SCROLL_INDEX = 0;

    /// <summary>
    /// The activity whose preview is running; only an ActivityVideoRaw entry makes
    /// ExitPlayingActivity call ExitGame, and OnExitPlaylist clears it.
    /// </summary>
    private ActivityInterface m_playingActivity = null;
    /// <summary>
    /// False from the moment RunActivity enters a non-video activity until OnExitPlaylist runs;
    /// while false, OnActivitySelected starts no preview and GoToEducatorsMode does nothing.
    /// </summary>
    private bool m_playlistFinished = true;
    private bool m_lastActivityCompleted = false;
    private bool m_lastActivityFullScreen = false;
    private PreviewMode m_previewMode = PreviewMode.NONE;
    /// <summary>
    /// Seconds accumulated by Autoplay; when it reaches AUTOPLAY_TIME (5 by default) the current
    /// activity is launched.
    /// </summary>
    private float timePassed = 0;
    /// <summary>
    /// Set in Setup and consumed once by the next Update, which then starts the tutorial.
    /// </summary>
    private bool m_showTutorial = false;
    /// <summary>
    /// A set of alternative preview visuals; each Show displays the next entry, so repeated
    /// previews cycle through them.
    /// </summary>
    [Serializable]
    public struct PreviewModeContent
    {
        public Content[] content;

        [Serializable]
        public struct Content
        {
            public GameObject background;
            public GameObject foreground;
            public UnityEngine.UI.Text title;
        }

        private bool show;
        private int m_index;
        private int m_nextIndex;

        /// <summary>
        /// The content array needs at least one entry, since Show indexes it and takes the modulo
        /// of its length. With three entries, successive calls show entries 0, 1, 2, 0; hiding
        /// first keeps only one entry active.
        /// </summary>
        public void Show()
        {
            if (show)
                Hide();
            m_index = m_nextIndex;
            content[m_index].background.SetActive(true);
            content[m_index].foreground.SetActive(true);
            show = true;
            m_nextIndex = (m_index + 1) % content.Length;
        }

        /// <summary>
        /// Acts on the current index whether or not anything is shown, so ChangePreviewMode can
        /// call it on every mode unconditionally.
        /// </summary>
        public void Hide()
        {
            content[m_index].background.SetActive(false);
            content[m_index].foreground.SetActive(false);
            show = false;
        }

        public void SetTitle(ActivityInterface activity)
        {
            // Builds a "Topic - Activity" title from the localized topic key and the activity's
            // display name; an entry without a Text leaves the title unset.
            string title = string.Format("{0} - {1}", Localization.GetText(activity._categoryManager._topicManager.KeyTranslate), activity.DisplayName);
            if (content[m_index].title != null)
                content[m_index].title.text = title;
        }
    }

    #region STATIC VARIABLES

    /// <summary>
    /// Defaults for the tunables below; FetchConfig may overwrite them, and the read-only
    /// properties leave that to this class alone.
    /// </summary>
    private static int m_AUTOPLAY_TIME = 5;
    public static int AUTOPLAY_TIME { get { return m_AUTOPLAY_TIME; } }

    private static int m_MIN_VIDEO_PLAYTIME_TO_HISTORY = 10;
    public static int MIN_VIDEO_PLAYTIME_TO_HISTORY { get { return m_MIN_VIDEO_PLAYTIME_TO_HISTORY; } }

    private static float m_SCROLL_THRESHOLD = 300f;
    public static float SCROLL_THRESHOLD { get { return m_SCROLL_THRESHOLD; } }

    private static int m_MAX_NEW_CONTENT = 5;
    public static int MAX_NEW_CONTENT { get { return m_MAX_NEW_CONTENT; } }

    private static bool activitiesAsked = false;

    private const string FEATURE_KIDS_MODE = "kidsMode";
    private const string FEATURE_KEY_AUTOPLAY_TIME = "autoplayTime";
    private const string FEATURE_KEY_MIN_VIDEO_PLAYTIME_TO_HISTORY = "minVideoPlaytime";
    private const string FEATURE_KEY_SCROLL_THRESHOLD = "scrollThreshold";
    private const string FEATURE_KEY_MAX_NEW_CONTENT = "maxNewContent";

    #endregion

    #region Unity Callbacks
    /// <summary>
    /// The tutorial flag wins for one frame: starting the tutorial also stops autoplay, and
    /// afterwards the timer advances only while no tutorial is running.
    /// </summary>
    void Update()
    {
        if(m_showTutorial)
        {
            m_showTutorial = false;
            tutorial.StartTutorial();
            StopAutoplay();
        }
        else if (!TutorialMgr.GetInstance().IsTutorialRunning())
        {
            Autoplay();
        }
    }

    /// <summary>
    /// On resume from pause, the offline popup opens again if its controller says it should.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            if (OfflinePopupController.ShouldShow())
            {
                OfflinePopupController.Open();
            }
        }
    }

    #endregion

    /// <summary>
    /// Registers this controller with UIMgr so other code can fetch it by type, and gives the view
    /// its back-reference.
    /// </summary>
    protected override void SetupOnAwake()
    {
        UIMgr.GetInstance().AddController<KidsModeController>(this);
        this.view.controller = this;
    }

    protected override void Setup()
    {
        // Set activities
        List<ActivityInterface> activities= AppController.GetInstance().GetActivities(true, false, true);

        // For subscribed users in the experiment, its listed activities are moved to the front, at
        // most "changeTimes" times, counted in PlayerPrefs. Example: list A, B, C, D and
        // experiment ids C, X with X unknown: RemoveAll leaves A, B, D, that becomes the rest, C
        // is added and X skipped as null, giving C, A, B, D. Ids that resolve but were not in the
        // original list are added too.
        if (RalrezoManager.User().Subscribed && ExperimentMgr.GetInstance().inExperiment("EID261"))
        {
            JSON exp = ExperimentMgr.GetInstance().getExperiment("EID261");
            int times = PlayerPrefs.GetInt("TIMES_DONE_EID_261", 0);

            if (times < exp.ToInt("changeTimes"))
            {
                List<string> experimentalActs = new List<string>(exp.ToArray<string>("activities"));

                activities.RemoveAll(obj => experimentalActs.Contains(obj.ID));

                List<ActivityInterface> rest = new List<ActivityInterface>(activities);
                activities.Clear();

                for(int i=0;i<experimentalActs.Count; i++)
                {
                    ActivityInterface expAct = AppController.GetInstance().GetActivity(experimentalActs[i]);
                    if (expAct != null)
                        activities.Add(expAct);
                }

                activities.AddRange(rest);

                // The counter rises on each Setup that reorders; once it reaches changeTimes the
                // normal order stays.
                PlayerPrefs.SetInt("TIMES_DONE_EID_261", ++times);
            }
        }

        // Set sync priority
		DownloaderMgr.GetInstance().SetNewDownloadsPriority(true);

        FetchConfig();

        // The last activity is restored only on a re-init; on the first init the scroll starts at
        // its default item.
        ActivityInterface lastActivity = null;
        if (!m_firstInit)
        {
            lastActivity = AppController.GetInstance().GetLastActivity();
        }

        // Init scroll
        scroll.OnScrollChanged += OnScrollChanged;
        // Handlers are attached before Init, so any event Init raises already reaches this
        // controller.
        scroll.OnActivitySelected += OnActivitySelected;
        scroll.OnDragStart += OnScrollDragStart;
        scroll.OnDragStop += OnScrollDragStop;
        scroll.Init(activities, lastActivity);
        // Without connectivity at startup, undownloaded activities are removed; OnEnterOnline puts
        // them back.
        if (!NetworkMgr.GetInstance().HasInternetConnection())
        {
            scroll.RemoveNotDownloadedActivities();
        }

        // Subscribe to video end
        kidsVideo.OnEnd += OnVideoEnd;

        // Every subscription made here has a matching removal in UnsubscribeEvents, called from
        // Destroy.
        SubscribeEvents();

        // Init settings
        if (!ActivityHistoryMgr.GetInstance().ShouldShowHistory())
            scroll.AddLockedScroll(HISTORY_SCROLL_INDEX);

        UIMgr.GetInstance().GetController<IHome>().HideControls();

        // Tutorial
        m_showTutorial = TutorialMgr.GetInstance().HasToShowTutorial();

        // Event popups
        if(!TryToCheckPurchases() && !TutorialMgr.GetInstance().HasToShowTutorial())
        {
            ShowPushNotificationRequest();

            if (OfflinePopupController.ShouldShow())
            {
                OfflinePopupController.Open();
            }
        }

        // The new-content popup is tried only on the first init and only when no other popup or
        // tutorial is pending.
        if (!UIMgr.GetInstance().IsPopupVisible() && !TutorialMgr.GetInstance().HasToShowTutorial() && m_firstInit)
        {
            CheckNewContent();
        }
    }

    /// <summary>
    /// Several of these are static events; a handler left attached keeps this instance referenced
    /// and keeps running after Destroy, so each line must stay mirrored in UnsubscribeEvents.
    /// </summary>
    private void SubscribeEvents()
    {
        ActivityPlaylistMgr.GetInstance().OnExit += OnExitPlaylist;
        ActivityHistoryMgr.GetInstance().OnAdd += OnHistoryAdded;
        ActivityHistoryMgr.GetInstance().OnRemove += OnHistoryRemoved;
        NetworkMgr.OnEnterOffline += OnEnterOffline;
        NetworkMgr.OnEnterOnline += OnEnterOnline;
        UIMgr.GetInstance().OnPopupOpen += OnPopupOpen;
        UIMgr.GetInstance().OnPopupClose += OnPopupClose;
        SubscriptionController.OnFinishSuccessful += OnSubscriptionBuySuccessful;
        MinigameTestMgr.GetInstance().SubscribeEvents(this);
    }

    private void UnsubscribeEvents()
    {
        ActivityPlaylistMgr.GetInstance().OnExit -= OnExitPlaylist;
        ActivityHistoryMgr.GetInstance().OnAdd -= OnHistoryAdded;
        ActivityHistoryMgr.GetInstance().OnRemove -= OnHistoryRemoved;
        NetworkMgr.OnEnterOffline -= OnEnterOffline;
        NetworkMgr.OnEnterOnline -= OnEnterOnline;
        UIMgr.GetInstance().OnPopupOpen -= OnPopupOpen;
        UIMgr.GetInstance().OnPopupClose -= OnPopupClose;
        SubscriptionController.OnFinishSuccessful -= OnSubscriptionBuySuccessful;
        MinigameTestMgr.GetInstance().UnsubscribeEvents(this);
    }

    /// <summary>
    /// Only keys present in the feature overwrite a tunable; a missing feature or key keeps the
    /// current value, which, being static, may come from an earlier fetch.
    /// </summary>
    private void FetchConfig()
    {
        JSON kidsModeFeat = ConfigJSONReader.getFeature(FEATURE_KIDS_MODE);
        if (kidsModeFeat != null)
        {
            if (kidsModeFeat.fields.ContainsKey(FEATURE_KEY_AUTOPLAY_TIME))
            {
                m_AUTOPLAY_TIME = kidsModeFeat.ToInt(FEATURE_KEY_AUTOPLAY_TIME);
            }
            if (kidsModeFeat.fields.ContainsKey(FEATURE_KEY_MIN_VIDEO_PLAYTIME_TO_HISTORY))
            {
                m_MIN_VIDEO_PLAYTIME_TO_HISTORY = kidsModeFeat.ToInt(FEATURE_KEY_MIN_VIDEO_PLAYTIME_TO_HISTORY);
            }
            if (kidsModeFeat.fields.ContainsKey(FEATURE_KEY_SCROLL_THRESHOLD))
            {
                m_SCROLL_THRESHOLD = kidsModeFeat.ToFloat(FEATURE_KEY_SCROLL_THRESHOLD);
            }
            if (kidsModeFeat.fields.ContainsKey(FEATURE_KEY_MAX_NEW_CONTENT))
            {
                m_MAX_NEW_CONTENT = kidsModeFeat.ToInt(FEATURE_KEY_MAX_NEW_CONTENT);
            }
        }
    }

    /// <summary>
    /// Only clears the elapsed time; whether the timer counts still depends on countTime.
    /// </summary>
    public override void Show()
    {
        base.Show();
        ResetAutoplay();
    }

    public override void Destroy()
    {
        // Set before ExitPlayingActivity, and events are unsubscribed only after it, so an
        // OnExitPlaylist raised during the exit still runs but skips MinigameTestMgr.TryCreate.
        m_isDestroying = true;
        ExitPlayingActivity();
        
        UnsubscribeEvents();
        UIMgr.GetInstance().RemoveController<KidsModeController>();

        base.Destroy();
    }

    #region Actions

    /// <summary>
    /// Ignored while an activity launched from here is running. The experiment check skips the
    /// parental gate; otherwise the gate result is logged and the switch happens only on success.
    /// </summary>
    public void GoToEducatorsMode()
    {
        if(m_playlistFinished)
        {
            if(ExperimentMgr.GetInstance().inExperiment(ExperimentMgr.REMOVE_PARENTAL_CONTROL_KIDSMODE))
            {
                AppController.GetInstance().SwitchHomeMode();
            }
            else
            {
                ParentalControl.Create(delegate (bool success, object[] parameters)
                {
                    Events.SendKidsModeParentalControl("launcher", "educatorsmode", "kidsmode", success);
                    if (success)
                    {
                        AppController.GetInstance().SwitchHomeMode();
                    }
                });
            }
        }
    }

    /// <summary>
    /// The subscription analytics context is filled and the gate result sent whether or not the
    /// gate passed. On success with connectivity, a rate-us reward is tried first, then a referral,
    /// and only if neither opened is the paywall shown; in the experiment branch the pay screen is
    /// opened, hidden and a purchase started at once.
    /// </summary>
    public void ShowPremiumScreen()
    {
        ParentalControl.Create(delegate (bool success, object[] parameters)
        {
            ActivityInterface activity = GetCurrentActivity();

            Events.ResetContextParams(Events.Context.Subscription);
            Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Source, "launcher");
            Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Feature, "activity");
            Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Activity, activity.ID);
            Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Partner, activity.Partner);

            Events.Subscription.SendSubscriptionParentalControl(success.ToString());

            if (success && NetworkMgr.GetInstance().HasInternetConnection())
            {
                Events.SetContextParam(Events.Context.Rate_Us_Reward, Events.Parameter.Feature, "activity");
                bool rateUsShown = false;
                bool referralShown = false;

                rateUsShown = RateUsRewardController.TryCreate();

                if(!rateUsShown)
                    referralShown = ReferralController.TryCreate("launcher", "activity");

                if (!referralShown && !rateUsShown)
                {
                    if (ExperimentMgr.GetInstance().inExperiment("EID237"))
                    {
                        SubscriptionController.GetInstance().Show(false, SubscriptionScreen.Name.PayMain);
                        SubscriptionController.GetInstance().HideCurrentScreen();
                        SubscriptionController.GetInstance().Buy();
                    }
                    else
                    {
                        SubscriptionController.GetInstance().Show(false, SubscriptionScreen.Name.PayMain);
                    }
                }
            }
        });
    }

    /// <summary>
    /// The select event is sent only for user swipes. The preview is torn down before the scroll
    /// moves; animated is false when returning from a full-screen activity.
    /// </summary>
    public void SelectNextActivity(bool userAction = false, bool animated = true)
    {
        Events.SetContextParam(Events.Context.Activity, Events.Parameter.Source, userAction ? Events.Value.Swipe : Events.Value.Closed_Activity);

        if (!IsLastActivitySelected())
        {
            if(userAction)
            {
                SendActivitySelectEvent(GetNextToCurrentActivity());
            }
            OnActivityChange(GetCurrentActivity());
            scroll.GoNext(animated);
        }
    }

    /// <summary>
    /// Always sends the select event, for the item before the current one.
    /// </summary>
    public void SelectPreviousActivity(bool userAction = false)
    {
        Events.SetContextParam(Events.Context.Activity, Events.Parameter.Source, Events.Value.Arrows);

        if (!IsFirstActivitySelected())
        {
            SendActivitySelectEvent(GetPreviousToCurrentActivity());
            OnActivityChange(GetCurrentActivity());
            scroll.GoPrevious();
        }
    }

    public void SelectActivity(ActivityInterface activity, bool userAction = false)
    {
        Events.SetContextParam(Events.Context.Activity, Events.Parameter.Source, Events.Value.Horizontal_Scroll);

        SendActivitySelectEvent(activity);
        OnActivityChange(GetCurrentActivity());
        scroll.GoTo(activity);
    }
    /// <summary>
    /// Keeps at most MAX_NEW_CONTENT items: with 8 new items and a limit of 5, RemoveRange(5, 3)
    /// keeps the first five. Items are marked GiftGiven only if the popup actually opened, so they
    /// can be offered again otherwise.
    /// </summary>
    private void CheckNewContent()
    {
        List<ActivityInterface> list = AppController.GetInstance().GetNewActivities();
        if (list.Count > 0 )
        {
            if ( list.Count > MAX_NEW_CONTENT)
                list.RemoveRange(MAX_NEW_CONTENT, list.Count - MAX_NEW_CONTENT);
            
            if (NewContentController.TryOpen(list))
            {
                SelectActivity(list[0]);
                for (int i = 0; i < list.Count; i++)
                {
                    list[i].GiftGiven = true;
                }
            }
                
        }
    }

    public override ActivityInterface GetCurrentActivity()
    {
        return scroll.GetCurrentActivity();
    }

    public ActivityInterface GetPreviousToCurrentActivity()
    {
        return scroll.GetPreviousToCurrentActivity();
    }

    public ActivityInterface GetNextToCurrentActivity()
    {
        return scroll.GetNextToCurrentActivity();
    }

    /// <summary>
    /// Does nothing while a tutorial runs or a popup is visible. Video activities only toggle the
    /// player's screen mode; other activities are added to history at launch, whereas videos are
    /// added on exit only after enough play time.
    /// </summary>
    public void RunActivity(bool autoplayed = false)
    {
        if (!TutorialMgr.GetInstance().IsTutorialRunning() && !UIMgr.GetInstance().IsPopupVisible())
        {
            StopAutoplay();

            ActivityInterface activity = scroll.GetCurrentActivity();
            if (activity.Type.ToLower() == "video")
            {
                kidsVideo.ToggleScreenMode();
            }
            else
            {
                // Enter activity
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
                ActivityHistoryMgr.GetInstance().Add(activity);

                activity.EnterActivity(autoplayed);
                m_playlistFinished = false;
            }
        }
    }

    public void LoadVideo(string path)
    {
        kidsVideo.ChangeVideo(path, false);
    }

    /// <summary>
    /// Share of accumulated play time spent in the small screen: 12 of 30 seconds gives 0.4.
    /// Returns 0 for non-video activities or no play time, which also avoids dividing by zero.
    /// </summary>
    public float GetPreviewDurationPercentage()
    {
        float percentage = 0f;
        float playedTime = kidsVideo.GetAccumulatedPlayTime();
        if(GetCurrentActivity() is ActivityVideoRaw && playedTime > 0)
        {
            percentage = kidsVideo.GetAccumSmallscreenPlayTime() / playedTime;
        }
        return percentage;
    }

    /// <summary>
    /// A video activity enters itself as its own preview and the timer stops, while any other
    /// activity plays its preview clip and lets the timer run so it launches after AUTOPLAY_TIME.
    /// </summary>
    private void RunPreview(ActivityInterface activity)
    {
        if (activity is ActivityVideoRaw)
        {
            ChangePreviewMode(PreviewMode.VIDEO);
            activity.EnterActivity(true);
            StopAutoplay();
        }
        else
        {
            ChangePreviewMode(PreviewMode.INTERACTABLE);
            kidsVideo.ChangeVideo(activity.PreviewURL, true);
            PlayAutoplay();
        }
        m_playingActivity = activity;
    }

    /// <summary>
    /// Only video previews need an explicit exit, passing whether the player is full screen;
    /// m_playingActivity is cleared in OnExitPlaylist.
    /// </summary>
    private void ExitPlayingActivity()
    {
        if(m_playingActivity != null && m_playingActivity is ActivityVideoRaw)
        {
            AppController.GetInstance().ExitGame(kidsVideo.IsFullScreen());
        }
    }

    /// <summary>
    /// Does nothing while history should not be shown.
    /// </summary>
    public void ChangeToHistory()
    {
        if (ActivityHistoryMgr.GetInstance().ShouldShowHistory())
        {
            StopAutoplay();
            scroll.GotoScroll(HISTORY_SCROLL_INDEX, false, true);
            RefreshArrows();
        }
    }
    public void ChangeToActivities()
    {
        StopAutoplay();
        scroll.GotoScroll(ACTIVITIES_SCROLL_INDEX, false, true);
        RefreshArrows();
    }
    public bool IsOnHistory()
    {
        return scroll.GetCurrentIndex() == HISTORY_SCROLL_INDEX;
    }
    private int GetHistoryScrollCount()
    {
        return scroll.historyScroll.GetItemsCount();
    }

    /// <summary>
    /// The first history entry unlocks the history part and shows the switch button, once history
    /// is allowed.
    /// </summary>
    private void OnHistoryAdded(ActivityInterface activity)
    {
        if (scroll.HasLockedScroll(HISTORY_SCROLL_INDEX) && ActivityHistoryMgr.GetInstance().ShouldShowHistory())
        {
            changeScrollButton.Show();
            scroll.RemoveLockedScroll(HISTORY_SCROLL_INDEX);
        }
        scroll.historyScroll.AddItem(activity);
    }

    /// <summary>
    /// The reverse of OnHistoryAdded: when history should no longer show, the part is locked and
    /// the button hidden.
    /// </summary>
    private void OnHistoryRemoved(ActivityInterface activity)
    {
        if (!scroll.HasLockedScroll(HISTORY_SCROLL_INDEX) && !ActivityHistoryMgr.GetInstance().ShouldShowHistory() )
        {
            changeScrollButton.Hide();
            scroll.AddLockedScroll(HISTORY_SCROLL_INDEX);
        }
        scroll.historyScroll.RemoveItem(activity);
    }
    #endregion

    #region Autoplay

    /// <summary>
    /// Resumes counting only when no popup is visible; the elapsed time is kept.
    /// </summary>
    public void PlayAutoplay()
    {
        if (!UIMgr.GetInstance().IsPopupVisible())
        {
            countTime = true;
        }
    }

    public void PauseAutoplay()
    {
        countTime = false;
    }

    public void ResetAutoplay()
    {
        timePassed = 0;
    }

    /// <summary>
    /// Stops counting and clears the time, unlike PauseAutoplay, which keeps the elapsed time.
    /// </summary>
    public void StopAutoplay()
    {
        countTime = false;
        timePassed = 0;
    }

    /// <summary>
    /// Called every frame from Update; at 60 frames per second a 5-second limit is about 300
    /// frames. The timer is stopped before the launch checks, so it fires once, and if a popup, a
    /// non-playable item or a full-screen video blocks the launch, nothing happens until something
    /// resumes counting.
    /// </summary>
    private void Autoplay()
    {
        if (countTime)
        {
            timePassed += Time.deltaTime;
        }

        if (timePassed >= AUTOPLAY_TIME)
        {
            StopAutoplay();
            if (!UIMgr.GetInstance().IsPopupVisible() && IsActivityPlayable(GetCurrentActivity()) && !kidsVideo.IsFullScreen())
            {
                RunActivity(true);
            }
        }
    }

    #endregion

    public override void RefreshUI()
    {
        scroll.RefreshUI();
    }

    #region EVENTS

    protected override void SendEnterEvent()
    {
        Events.Home.SendLauncherEnter(Events.Value.KidsMode.ToString());
    }

    protected override void SetupEventContext()
    {
        Events.SetContextParam(Events.Context.Activity, Events.Parameter.Source, Events.Value.Horizontal_Scroll);
        Events.SetContextParam(Events.Context.Launcher, Events.Parameter.Source, Events.Value.Kids_Launcher);
        Events.SetContextParam(Events.Context.Rate_Us_Reward, Events.Parameter.Source, Events.Value.Launcher);
        Events.SetContextParam(Events.Context.LKLive, Events.Parameter.Source, Events.Value.Launcher);
    }

    /// <summary>
    /// Only handled on the Home screen. OpenDeeplink runs before the dispatch, and each helper
    /// consumes the deeplink after use; "show_forparents" and "select_topic" share the
    /// educators-mode path.
    /// </summary>
    protected override void RunDeepLink()
    {
        string action = DeepLinkMgr.GetInstance().CurrentDeeplink.Action;
        AppScreen appScreen = AppController.GetInstance().appScreen;
        bool onlyActionDeeplink = (appScreen == AppScreen.Home);

        if (action != null && onlyActionDeeplink)
        {
            DeepLinkMgr.GetInstance().OpenDeeplink();
            switch(action)
            {
                case "launch_activity":
                    DeeplinkActivity();
                    break;
                case "show_forparents":
                case "select_topic":
                    GoToEducatorsMode();
                    break;
                case "paywall":
                    DeeplinkPaywall();
                    break;
                case "referral":
                    DeeplinkReferral();
                    break;
                case "offer":
                    DeeplinkOffer();
                    break;
            }
        }
    }

    private void DeeplinkActivity()
    {
        string activityID = DeepLinkMgr.GetInstance().CurrentDeeplink.GetParam("activity_id");
        if(activityID != null)
        {
            ActivityInterface activity = AppController.GetInstance().GetActivity(activityID);
            if (activity != null)
            {
                SelectActivity(activity);
            }
        }
        DeepLinkMgr.GetInstance().ConsumeDeeplink();
    }

    /// <summary>
    /// The paywall opens only when a product parameter is given, but the deeplink is consumed
    /// either way.
    /// </summary>
    private void DeeplinkPaywall()
    {
        string product = DeepLinkMgr.GetInstance().CurrentDeeplink.GetParam("product");
        if(product != null)
        {
            ShowPaywall("deeplink", false, product);
        }
        DeepLinkMgr.GetInstance().ConsumeDeeplink();
    }

    private void DeeplinkReferral()
    {
        ShowReferral("deeplink");
        DeepLinkMgr.GetInstance().ConsumeDeeplink();
    }

    /// <summary>
    /// The paywall is opened first, so the offer screen is navigated to within it; ShowPaywall
    /// opens nothing offline or for subscribers.
    /// </summary>
    private void DeeplinkOffer()
    {
        ShowPaywall("deeplink");
        Belsadex.Bravetor.Analytics.Events.Subscription.SendFeedbackExpensiveEnter();
        SubscriptionController.GetInstance().GoTo(SubscriptionScreen.Name.Offer);
        DeepLinkMgr.GetInstance().ConsumeDeeplink();
    }

    #endregion

    #region Scroll

    private void OnScrollDragStart()
    {
        StopAutoplay();
    }

    private void OnScrollDragStop()
    {
        animations.OnScrollDragStop();
    }

    #endregion
    #region Callbacks

    /// <summary>
    /// Any change of scroll part stops autoplay, logs history enter or exit and updates the switch
    /// button. The select event and teardown use the item current before the part jumps, without
    /// animation, to its first item.
    /// </summary>
    private void OnScrollChanged(int scrollIndex)
    {
        StopAutoplay();

        if(scrollIndex == ACTIVITIES_SCROLL_INDEX)
        {
            Belsadex.Bravetor.Analytics.Events.History.SendHistoryExit();
            changeScrollButton.ChangeButtonState(ChangeScrollButtonController.ButtonState.Activities);
            m_activitiesMode = ActivitiesMode.Regular;
        }
        else if(scrollIndex == HISTORY_SCROLL_INDEX)
        {
            Belsadex.Bravetor.Analytics.Events.History.SendHistoryEnter();
            changeScrollButton.ChangeButtonState(ChangeScrollButtonController.ButtonState.History);
            m_activitiesMode = ActivitiesMode.History;
        }

        Events.SetContextParam(Events.Context.Activity, Events.Parameter.Source, Events.Value.Arrows);

        SendActivitySelectEvent(GetCurrentActivity());
        OnActivityChange(GetCurrentActivity());
        scroll.GoTo(0, false);
        RefreshArrows();
    }

    private void OnVideoEnd()
    {
        if(!TutorialMgr.GetInstance().IsTutorialRunning())
            ExitPlayingActivity();
    }

    /// <summary>
    /// The activity argument is not read; this tears down whatever is showing and fades the mouth
    /// elements out, and OnActivitySelected fades them back in.
    /// </summary>
    private void OnActivityChange(ActivityInterface activity)
    {
        view.DoMouthElementsFade(0, 0.2f);
        ExitPlayingActivity();
        ChangePreviewMode(PreviewMode.NONE);
        kidsVideo.Stop();
        StopAutoplay();
        kidsVideo.SetAllowInput(false);
    }

    /// <summary>
    /// While an activity is running, no preview starts, but arrows, the fade-in and the remembered
    /// last activity are still updated. A non-video activity not yet downloaded starts its download
    /// while its preview clip plays.
    /// </summary>
    private void OnActivitySelected(ActivityInterface activity)
    {
        bool isPlayable = IsActivityPlayable(activity);

        if (m_playlistFinished)
        {
            if (isPlayable)
            {
                if (!(activity is ActivityVideoRaw) && !activity.IsDownloaded(false))
                {
                    activity.Download();
                }
                RunPreview(activity);
            }
            else
            {
                kidsVideo.Stop();
                ChangePreviewMode(PreviewMode.PREMIUM);
            }
        }

        RefreshArrows();
        view.DoMouthElementsFade(1, 0.2f);
        AppController.GetInstance().SetLastActivity(activity);
    }

    /// <summary>
    /// For videos, history gets the activity only if accumulated play time reached the minimum:
    /// with the default of 10, 9.5 seconds is not enough. A completed activity advances to the next
    /// item, animated only if it was not full screen.
    /// </summary>
    private void OnExitPlaylist(ActivityInterface lastActivity, bool completed, bool lastActivityFullScreen)
    {
        m_playingActivity = null;
        m_lastActivityCompleted = completed;
        m_lastActivityFullScreen = lastActivityFullScreen;
        m_playlistFinished = true;

        if (lastActivity != null && lastActivity is ActivityVideoRaw)
        {
            float duration = kidsVideo.GetAccumulatedPlayTime();
            if (duration >= MIN_VIDEO_PLAYTIME_TO_HISTORY)
            {
                ActivityHistoryMgr.GetInstance().Add(lastActivity);
            }
            kidsVideo.ExitFullScreen(0.25f);

            if(!m_isDestroying)
                MinigameTestMgr.GetInstance().TryCreate(lastActivity);
        }

        // At the end of the list there is no next item to move to, so the preview is cleared and
        // full screen left here.
        if (IsLastActivitySelected())
        {
            ChangePreviewMode(PreviewMode.NONE);
            kidsVideo.ExitFullScreen();
        }

        if (m_lastActivityCompleted)
        {
            SelectNextActivity(false, !lastActivityFullScreen);
        }
    }

    /// <summary>
    /// Going offline shows the offline popup if due, drops undownloaded activities and stops
    /// autoplay.
    /// </summary>
    private void OnEnterOffline()
    {
        if (OfflinePopupController.ShouldShow())
        {
            OfflinePopupController.Open();
        }
        scroll.RemoveNotDownloadedActivities();
        StopAutoplay();
    }

    private void OnEnterOnline()
    {
        scroll.RestoreAllActivities();
    }

    private void OnPopupOpen(UIPopupName popup)
    {
        StopAutoplay();

        if (kidsVideo.IsVisible())
        {
            kidsVideo.Pause();
        }
    }

    /// <summary>
    /// Only the closing of the last open popup resumes autoplay and a visible video.
    /// </summary>
    private void OnPopupClose(UIPopupName popup, bool isLastPopup)
    {
        if (isLastPopup)
        {
            PlayAutoplay();

            if (kidsVideo.IsVisible())
            {
                kidsVideo.Play(true);
            }
        }
    }

    /// <summary>
    /// Re-selects the current item so the preview or premium choice and the select event are made
    /// again after a purchase.
    /// </summary>
    private void OnSubscriptionBuySuccessful()
    {
        SelectActivity(GetCurrentActivity());
    }

    #endregion

    /// <summary>
    /// Both arrows are enabled, then at most one is disabled; in the history part the directions
    /// are swapped, so its first item disables the right arrow.
    /// </summary>
    private void RefreshArrows()
    {
        leftArrow.interactable = true;
        rightArrow.interactable = true;
        if (scroll.IsFirstSelected())
        {
            if (scroll.GetCurrentIndex() == HISTORY_SCROLL_INDEX)
                rightArrow.interactable = false;
            else
                leftArrow.interactable = false;
        }
        else if (scroll.IsLastSelected())
        {
            if (scroll.GetCurrentIndex() == HISTORY_SCROLL_INDEX)
                leftArrow.interactable = false;
            else
                rightArrow.interactable = false;
        }
    }

    /// <summary>
    /// In the history part the scroll's last item counts as the first activity and its first item
    /// as the last.
    /// </summary>
    private bool IsFirstActivitySelected()
    {
        return scroll.GetCurrentIndex() == HISTORY_SCROLL_INDEX ? scroll.IsLastSelected() : scroll.IsFirstSelected();
    }

    private bool IsLastActivitySelected()
    {
        return scroll.GetCurrentIndex() == HISTORY_SCROLL_INDEX ? scroll.IsFirstSelected() : scroll.IsLastSelected();
    }

    /// <summary>
    /// All three visuals are hidden first so exactly one, or none for NONE, is shown. PREMIUM hides
    /// the video player, while NONE leaves its visibility unchanged.
    /// </summary>
    private void ChangePreviewMode(PreviewMode mode)
    {
        videoMode.Hide();
        interactableMode.Hide();
        premiumMode.Hide();
        switch (mode)
        {
            case PreviewMode.NONE:
                break;
            case PreviewMode.VIDEO:
                kidsVideo.Show();
                videoMode.Show();
                videoMode.SetTitle(GetCurrentActivity());
                break;
            case PreviewMode.INTERACTABLE:
                kidsVideo.Show();
                interactableMode.Show();
                interactableMode.SetTitle(GetCurrentActivity());
                break;
            case PreviewMode.PREMIUM:
                kidsVideo.Hide();
                premiumMode.Show();
                break;
        }
        m_previewMode = mode;
    }

    public ActivitiesMode GetActivitiesMode()
    {
        return m_activitiesMode;
    }

    private enum PreviewMode
    {
        NONE,
        VIDEO,
        INTERACTABLE,
        PREMIUM
    }

    /// <summary>
    /// The subscription context is reset and filled every time, but the screen opens only when
    /// online and not subscribed.
    /// </summary>
    private void ShowPaywall(string feature, bool parentalControl = false, string productId = null)
    {
        Events.ResetContextParams(Events.Context.Subscription);
        Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Source, "launcher");
        Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Feature, feature);
        if (NetworkMgr.GetInstance().HasInternetConnection() && !RalrezoManager.GetInstance().user.Subscribed)
        {
            SubscriptionController.GetInstance().Show(parentalControl, SubscriptionScreen.Name.PayMain, productId);
        }
    }

    private void SendActivitySelectEvent(ActivityInterface activity)
    {
        // The last argument flags the activity as not playable for analytics.
        Events.Home.SendActivitySelect(activity.ID, activity.Type, activity._categoryManager.Name, activity._categoryManager._topicManager.ID, activity.Partner, !IsActivityPlayable(activity));
    }
}
