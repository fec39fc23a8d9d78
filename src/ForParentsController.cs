/*
 * Runs the For Parents menu, a scene loaded additively over the home screen. Open loads the scene.
 * Awake then registers with UIMgr and wires actions and view, and Start raises OnShow before Setup
 * prepares buttons, back handling, deep-link and push listeners, and analytics context. Clicks
 * reach OpenSubScreen, which opens an overlay, teaser, web view or external page and records it in
 * subscreen. Events from those screens, app focus and some close methods set subscreen back to
 * None. Deep links and push notifications reuse the same open methods, and Close unloads the scene
 * and returns to Home.
 */
using Belsadex.Bravetor.Analytics;
using Belsadex.Bravetor.Core.Audio;
using Belsadex.Bravetor.UI.ManageSubscription;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ForParentsController : MonoBehaviour
{
    /// <summary>
    /// Static events: OnShow is raised from Start before Setup runs, and OnClose at the very end of
    /// Close, after the home UI has been refreshed.
    /// </summary>
    public delegate void OnShowDelegate();
    public static event OnShowDelegate OnShow;

    public delegate void OnCloseDelegate();
    public static event OnCloseDelegate OnClose;

    /// <summary>
    /// None means no sub-screen is open, which RunDeepLink needs before it runs most deep links.
    /// Teaser is stored when a non-subscriber gets a teaser instead of the requested feature.
    /// </summary>
    public enum SubScreen
    {
        None,
        StudentProfile,
        ProgressReports,
        OfflineMode,
        LearningGears,
        StudyPlan,
        OurMethod,
        HelpSupport,
        RateUs,
        Premium,
        InviteFriend,
        Teaser,
        Galrotro,
        Printables,
        BravetorLive,
        ManageSubscription
    }

    [ReadOnly]
    public SubScreen subscreen;

    [Header("Scripts")]
    public ForParentsActions actions;
    public ForParentsComponents components;
    public ForParentsView view;

    /// <summary>
    /// Printables URL, built on the first OpenPrintables call and reused for as long as this
    /// controller lives.
    /// </summary>
    private string m_urlPrintables;

#region UNITY
    /// <summary>
    /// Runs before Start, so the controller is registered with UIMgr and actions and view hold
    /// their controller before any Start code or click can reach them.
    /// </summary>
    void Awake()
    {
        UIMgr.GetInstance().AddController<ForParentsController>(this);
        SetVariables();
        SubscribeEvents();
    }

    void Start()
    {
        CallEvents();
        Setup();
    }

    /// <summary>
    /// Removes every handler added in Awake and Setup. These events are static or live on
    /// singletons, so they would otherwise keep references to this destroyed object and call into
    /// it.
    /// </summary>
    void OnDestroy()
    {
        UnsubscribeEvents();
        UnlistenDeepLink();
        UnlistenPushNotifications();
        UIMgr.GetInstance().RemoveController<ForParentsController>();
    }
#endregion

#region PUBLIC
    /// <summary>
    /// Additive loading keeps the home scene loaded underneath. The controller's own setup runs
    /// later, when the scene's objects awake, not inside this call.
    /// </summary>
    public static void Open()
    {
        SceneManager.LoadScene("ForParents", LoadSceneMode.Additive);
        AppController.GetInstance().appScreen = AppScreen.ForParents;

        Events.ForParents.SendEnter();
    }

    /// <summary>
    /// Static, so it can be registered as the back action in Setup and called by the Exit button
    /// without an instance. RemoveBack stops the back button from calling Close again after the
    /// scene is gone. Home music is then restarted looped at volume 20, appScreen is set to Home
    /// and the home UI refreshed before OnClose is raised.
    /// </summary>
    public static void Close()
    {
        AudioEngine.Sound("ForParents/Button", "Button", string.Empty)
            .SetFormat(AudioFormat.aif)
            .Play(true);

        AppController.RemoveBack(Close);
        Events.ForParents.SendExit();
        SceneManager.UnloadScene("ForParents");

        AudioEngine.Sound("Home/music", "Home_music", string.Empty)
            .SetFormat(AudioFormat.aif)
            .SetVolume(20f)
            .Loop(true)
            .Play(true);

        AppController.GetInstance().appScreen = AppScreen.Home;
        UIMgr.GetInstance().GetController<IHome>().RefreshUI();

        if (OnClose != null)
        {
            OnClose();
        }
    }

    /// <summary>
    /// Maps a SubScreen to its private open method. Values with no case, such as None, Teaser or
    /// Galrotro, do nothing.
    /// </summary>
    public void OpenSubScreen(SubScreen screen)
    {
        switch (screen)
        {
            case SubScreen.StudentProfile:
                OpenStudentProfile();
                break;

            case SubScreen.ProgressReports:
                OpenProgressReports();
                break;

            case SubScreen.OfflineMode:
                OpenOfflineMode();
                break;

            case SubScreen.LearningGears:
                OpenLearningGears();
                break;

            case SubScreen.OurMethod:
                OpenOurMethod();
                break;

            case SubScreen.HelpSupport:
                OpenHelpSupport();
                break;

            case SubScreen.RateUs:
                OpenRateUs();
                break;

            case SubScreen.Premium:
                OpenPremium();
                break;

            case SubScreen.InviteFriend:
                OpenInviteFriend();
                break;

            case SubScreen.Printables:
                OpenPrintables();
                break;

            case SubScreen.BravetorLive:
                OpenBravetorLive();
                break;

            case SubScreen.ManageSubscription:
                OpenManageSubscription();
                break;
        }
    }

    /// <summary>
    /// Closes what the stored subscreen names, not an argument, and OfflineMode or any value
    /// without a case does nothing. LearningGears and Premium set subscreen to None here. The other
    /// closes leave it unchanged, and SubscribeEvents links OnCloseSubscreen to those controllers'
    /// destroy or close events.
    /// </summary>
    public void CloseSubscreen()
    {
        switch (subscreen)
        {
            case SubScreen.OfflineMode:
                break;

            case SubScreen.LearningGears:
                CloseLearningGears();
                break;

            case SubScreen.RateUs:
                CloseRateUs();
                break;

            case SubScreen.Premium:
                ClosePremium();
                break;

            case SubScreen.InviteFriend:
                CloseInviteFriend();
                break;

            case SubScreen.ManageSubscription:
                CloseManageSubscription();
                break;
        }
    }
#endregion

#region PRIVATE
    /// <summary>
    /// Both actions and view use controller directly, so this must run before any click or render
    /// call reaches them.
    /// </summary>
    private void SetVariables()
    {
        actions.controller = this;
        view.controller = this;
    }

    /// <summary>
    /// The destroy, close and hide events of the sub-screen controllers and the subscription screen
    /// all go to OnCloseSubscreen, which clears subscreen. OnBuyTry refreshes the buttons after a
    /// purchase. UnsubscribeEvents must remove exactly this list.
    /// </summary>
    private void SubscribeEvents()
    {
        RalrezoIAP.GetInstance().OnBuyTryEvent += OnBuyTry;
        RateUsController.OnDestroy += OnCloseSubscreen;
        LearningGearController.OnDestroy += OnCloseSubscreen;
        ReferralController.OnDestroy += OnCloseSubscreen;
        ManageSubscriptionController.OnClose += OnCloseSubscreen;
        MultiprofileWebview.OnDestroy += OnCloseSubscreen;
        ReportsController.OnClose += OnCloseSubscreen;
        TeaserMgr.OnDestroy += OnCloseSubscreen;
        SubscriptionController.GetInstance().OnHide += OnCloseSubscreen;
    }

    private void UnsubscribeEvents()
    {
        RalrezoIAP.GetInstance().OnBuyTryEvent -= OnBuyTry;
        RateUsController.OnDestroy -= OnCloseSubscreen;
        LearningGearController.OnDestroy -= OnCloseSubscreen;
        ReferralController.OnDestroy -= OnCloseSubscreen;
        ManageSubscriptionController.OnClose -= OnCloseSubscreen;
        MultiprofileWebview.OnDestroy -= OnCloseSubscreen;
        ReportsController.OnClose -= OnCloseSubscreen;
        TeaserMgr.OnDestroy -= OnCloseSubscreen;
        SubscriptionController.GetInstance().OnHide -= OnCloseSubscreen;
    }

    /// <summary>
    /// Close is registered as the back action here and removed again in Close. ListenDeepLink picks
    /// up deep links that run later through DeepLinkMgr.OnDeeplinkRun, while CheckDeeplink is
    /// handed RunDeepLink directly.
    /// </summary>
    void Setup()
    {
        SetupButtons();
        AppController.AddBack(Close);

        ListenDeepLink();
        ListentPushNotifications();
        ManageGalrotroView();

        DeepLinkMgr.GetInstance().CheckDeeplink(RunDeepLink);
        // For a versionCode of 512 the label reads "v512".
        components.versionLabel.text = string.Format("v{0}", ContextAPI.versionCode);

        // Tags rate-us reward, subscription and LKLive analytics with source "parents". Activity
        // and Partner are removed from the subscription context so values set earlier elsewhere
        // are not reported with purchases started here.
        Events.SetContextParam(Events.Context.Rate_Us_Reward, Events.Parameter.Source, "parents");
        Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Source, "parents");
        Events.SetContextParam(Events.Context.LKLive, Events.Parameter.Source, "parents");

        Events.RemoveContextParam(Events.Context.Subscription, Events.Parameter.Activity);
        Events.RemoveContextParam(Events.Context.Subscription, Events.Parameter.Partner);
    }

    void CallEvents()
    {
        if (OnShow != null)
        {
            OnShow();
        }
    }

    /// <summary>
    /// Only hides premium and printables, never shows them. invite is hidden for subscribers, then
    /// shown again whenever a referral reward exists, so a subscriber with a current reward still
    /// sees it. A non-subscriber without a reward keeps invite as the scene had it. Calling this
    /// again after a purchase can therefore only hide buttons, apart from invite.
    /// </summary>
    private void SetupButtons()
    {
        if(RalrezoManager.GetInstance().user.Subscribed)
        {
            components.premium.SetActive(false);
            components.invite.SetActive(false);
        }

        if(ReferralMgr.GetInstance().CurrentReward() != null)
        {
            components.invite.SetActive(true);
        }

        // With no "enabled" value in the printables feature config, printables counts as disabled
        // and its button is hidden.
        bool printablesEnabled = ConfigJSONReader.getFeature("printables").ToBoolean("enabled", false);

        if(!printablesEnabled)
        {
            components.printables.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing without a connection. Subscribers get the multiprofile web view. Others get the
    /// multi-profile teaser prefab from Resources, tagged with source and feature for analytics,
    /// and subscreen becomes Teaser rather than StudentProfile.
    /// </summary>
    private void OpenStudentProfile()
    {
        AudioEngine.Sound("ForParents/Button", "Button", string.Empty)
            .SetFormat(AudioFormat.aif)
            .Play(true);

        bool hasConnection = NetworkMgr.GetInstance().HasInternetConnection();

        if(hasConnection)
        {
            if(RalrezoManager.GetInstance().user.Subscribed)
            {
                Events.ForParents.SendProfileEnter("parents");
                MultiprofileWebview.GetInstance().Show();
                subscreen = SubScreen.StudentProfile;
            }
            else
            {
                Events.Teaser.SendTeaserEnter("parents", "multi_profile", string.Empty);
                TeaserMgr tmgr = Instantiate(Resources.Load<GameObject>("Interface/Teaser/UI - Teaser MultiProfile")).GetComponent<TeaserMgr>();

                Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Feature, "multi_profile");
                Events.SetContextParam(Events.Context.Rate_Us_Reward, Events.Parameter.Feature, "multi_profile");

                tmgr.source = "parents";
                tmgr.feature = "multi_profile";

                subscreen = SubScreen.Teaser;
            }
        }
    }

    /// <summary>
    /// Same flow as OpenStudentProfile: offline does nothing, subscribers get ReportsController,
    /// and non-subscribers get the reports teaser with subscreen set to Teaser.
    /// </summary>
    private void OpenProgressReports()
    {
        AudioEngine.Sound("ForParents/Button", "Button", string.Empty)
            .SetFormat(AudioFormat.aif)
            .Play(true);

        bool hasConnection = NetworkMgr.GetInstance().HasInternetConnection();

        if(hasConnection)
        {
            if(RalrezoManager.GetInstance().user.Subscribed)
            {
                ReportsController.Open();
                subscreen = SubScreen.ProgressReports;
            }
            else
            {
                Events.Teaser.SendTeaserEnter("parents", "reports", string.Empty);
                TeaserMgr tmgr = Instantiate(Resources.Load<GameObject>("Interface/Teaser/UI - Teaser Reports")).GetComponent<TeaserMgr>();

                Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Feature, "reports");
                Events.SetContextParam(Events.Context.Rate_Us_Reward, Events.Parameter.Feature, "reports");

                tmgr.source = "parents";
                tmgr.feature = "reports";

                subscreen = SubScreen.Teaser;
            }
        }
    }

    /// <summary>
    /// Subscribers hear only the click sound and return here. Offline non-subscribers get nothing.
    /// Online non-subscribers get the offline teaser, with subscreen set to Teaser.
    /// </summary>
    private void OpenOfflineMode()
    {
        AudioEngine.Sound("ForParents/Button", "Button", string.Empty)
            .SetFormat(AudioFormat.aif)
            .Play(true);

        if (RalrezoManager.GetInstance().user.Subscribed)
            return;

        bool hasConnection = NetworkMgr.GetInstance().HasInternetConnection();

        if (hasConnection && !RalrezoManager.GetInstance().user.Subscribed)
        {
            Events.Teaser.SendTeaserEnter("parents", "offline", string.Empty);
            TeaserMgr tmgr = Instantiate(Resources.Load<GameObject>("Interface/Teaser/UI - Teaser Offline")).GetComponent<TeaserMgr>();

            Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Feature, "offline");
            Events.SetContextParam(Events.Context.Rate_Us_Reward, Events.Parameter.Feature, "offline");

            tmgr.source = "parents";
            tmgr.feature = "offline";

            subscreen = SubScreen.Teaser;
        }
    }

    private void CloseOfflineMode()
    {
    }

    /// <summary>
    /// Unlike most sub-screens, this opens without a connection check.
    /// </summary>
    private void OpenLearningGears()
    {
        AudioEngine.Sound("ForParents/Button", "Button", string.Empty)
            .SetFormat(AudioFormat.aif)
            .Play(true);
        
        LearningGearController.Create();

        Events.ForParents.SendLearningGears("parents", string.Empty);
        subscreen = SubScreen.LearningGears;
    }

    /// <summary>
    /// Destroys the learning gears screen and clears subscreen directly, without waiting for the
    /// OnDestroy event.
    /// </summary>
    private void CloseLearningGears()
    {
        LearningGearController.Destroy();
        subscreen = SubScreen.None;
    }

    /// <summary>
    /// Opens the "ourMethodUrl" value from the for-parents config in an external app. subscreen
    /// becomes OurMethod even when the config is null, and OnApplicationFocus clears it when the
    /// app regains focus.
    /// </summary>
    private void OpenOurMethod()
    {
        Events.ForParents.SendMethodEnter("parents");

        AudioEngine.Sound("ForParents/Button", "Button", string.Empty)
            .SetFormat(AudioFormat.aif)
            .Play(true);

        JSON conf = ConfigJSONReader.getForParentsConfig();

        if(conf != null)
        {
            object jsonURL;
            conf.fields.TryGetValue("ourMethodUrl", out jsonURL);
            Application.OpenURL(jsonURL.ToString());
        }

        subscreen = SubScreen.OurMethod;
    }

    /// <summary>
    /// Offline does nothing. OnCloseSubscreen is passed as the web view's close callback, and
    /// OnApplicationFocus also clears HelpSupport.
    /// </summary>
    private void OpenHelpSupport()
    {
        AudioEngine.Sound("ForParents/Button", "Button", string.Empty)
            .SetFormat(AudioFormat.aif)
            .Play(true);

        bool hasConnection = NetworkMgr.GetInstance().HasInternetConnection();

        if(hasConnection)
        {
            ZendeskWebViewController.Create().Show(ZendeskWebViewController.GetZendeskURL(), OnCloseSubscreen);

            Events.ForParents.SendSupportEnter("parents");
            subscreen = SubScreen.HelpSupport;
        }
    }

    /// <summary>
    /// Offline does nothing. Otherwise it creates the rate-us screen with source "parents".
    /// </summary>
    private void OpenRateUs()
    {
        AudioEngine.Sound("ForParents/Button", "Button", string.Empty)
            .SetFormat(AudioFormat.aif)
            .Play(true);

        bool hasConnection = NetworkMgr.GetInstance().HasInternetConnection();

        if (hasConnection)
        {
            RateUsController.Create("parents", false);
            subscreen = SubScreen.RateUs;
        }
    }

    /// <summary>
    /// subscreen is not reset here. It returns to None through OnCloseSubscreen, which
    /// SubscribeEvents attaches to RateUsController.OnDestroy.
    /// </summary>
    private void CloseRateUs()
    {
        RateUsController.Destroy();
    }

    /// <summary>
    /// forceProduct comes from deep links and is null for the menu button. Offline does nothing. A
    /// user who is already subscribed gets no paywall, and SetupButtons runs again to hide the
    /// premium and invite buttons.
    /// </summary>
    private void OpenPremium(string forceProduct = null)
    {
        AudioEngine.Sound("ForParents/Button", "Button", string.Empty)
            .SetFormat(AudioFormat.aif)
            .Play(true);

        bool hasConnection = NetworkMgr.GetInstance().HasInternetConnection();

        if (hasConnection)
        {
            if (!RalrezoManager.GetInstance().user.Subscribed)
            {
                Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Feature, "premium");
                SubscriptionController.GetInstance().Show(false, SubscriptionScreen.Name.PayMain, forceProduct);
                
                subscreen = SubScreen.Premium;
            }
            else
            {
                SetupButtons();
            }
        }
    }

    /// <summary>
    /// Hides the paywall and clears subscreen directly. The OnHide subscription can clear it as
    /// well.
    /// </summary>
    private void ClosePremium()
    {
        SubscriptionController.GetInstance().Hide();
        subscreen = SubScreen.None;
    }

    /// <summary>
    /// Offline does nothing. Used by the menu, the referral deep link and referral push
    /// notifications.
    /// </summary>
    private void OpenInviteFriend()
    {
        AudioEngine.Sound("ForParents/Button", "Button", string.Empty)
            .SetFormat(AudioFormat.aif)
            .Play(true);

        bool hasConnection = NetworkMgr.GetInstance().HasInternetConnection();

        if(hasConnection)
        {
            ReferralController.Create("parents", string.Empty);
            subscreen = SubScreen.InviteFriend;
        }
    }

    /// <summary>
    /// Closes through the ReferralController found in UIMgr, using its own back handler.
    /// </summary>
    private void CloseInviteFriend()
    {
        UIMgr.GetInstance().GetController<ReferralController>().OnBackClick();
    }

    private void CloseDiskManagement()
    {
        DiskMgrController.Close();
    }

    /// <summary>
    /// subscreen is set before the URL is built. On the first call the config url has #GAME# and
    /// #APPVERSION# replaced, so "p?g=#GAME#&amp;v=#APPVERSION#" with game "abc" and version "512"
    /// becomes "p?g=abc&amp;v=512". An empty result is not cached, so it is rebuilt on each call.
    /// </summary>
    private void OpenPrintables()
    {
        subscreen = SubScreen.Printables;

        AudioEngine.Sound("ForParents/Button", "Button", string.Empty)
            .SetFormat(AudioFormat.aif)
            .Play(true);

        var option = new InAppBrowser.DisplayOptions();
        option.displayURLAsPageTitle = false;
        option.pageTitle = "Bravetor Printables";

        if(string.IsNullOrEmpty(m_urlPrintables))
        {
            m_urlPrintables = ConfigJSONReader.getFeature("printables").ToString("url", string.Empty);
            m_urlPrintables = m_urlPrintables.Replace("#GAME#", ContextAPI.game);
            m_urlPrintables = m_urlPrintables.Replace("#APPVERSION#", ContextAPI.versionCode);

            DebugSystem.Log(string.Format("[OpenPrintables] url={0}", m_urlPrintables));
        }

        Application.OpenURL(m_urlPrintables);
    }

    /// <summary>
    /// Both URLs default to empty when the lkLive config lacks them. subscreen is left unchanged,
    /// so RunDeepLink still treats the menu as idle while this teaser is open.
    /// </summary>
    private void OpenBravetorLive()
    {
        AudioEngine.Sound("ForParents/Button", "Button", string.Empty)
            .SetFormat(AudioFormat.aif)
            .Play(true);

        JSON jsonLKLive = ConfigJSONReader.getFeature("lkLive");
        string videoURL = jsonLKLive.ToString("learnMoreVideo", string.Empty);
        string schedulingURL = jsonLKLive.ToString("schedulingURL", string.Empty);

        var lkLiveTeaser = LKLiveTeaserController.Open(LKLiveTeaserController.ScreenType.Fullscreen);
        lkLiveTeaser.Setup(videoURL, schedulingURL);
    }

    private void OpenManageSubscription()
    {
        AudioEngine.Sound("ForParents/Button", "Button", string.Empty)
            .SetFormat(AudioFormat.aif)
            .Play(true);

        ManageSubscriptionController.Open();
        subscreen = SubScreen.ManageSubscription;
    }

    private void CloseManageSubscription()
    {
        ManageSubscriptionController.Close();
    }

    /// <summary>
    /// Opens the paywall at PayMain and then jumps to the Offer screen. It has no connection check
    /// and does not change subscreen.
    /// </summary>
    private void OpenOfferScreen() {
        SubscriptionController.GetInstance().Show(false, SubscriptionScreen.Name.PayMain, null);
        Events.Subscription.SendFeedbackExpensiveEnter();
        SubscriptionController.GetInstance().GoTo(SubscriptionScreen.Name.Offer);
    }

    private void ClosePrintables()
    {
        OnCloseSubscreen();
    }

    /// <summary>
    /// Shared handler for every sub-screen close event and callback. It only clears subscreen and
    /// does not touch buttons or views.
    /// </summary>
    private void OnCloseSubscreen()
    {
        subscreen = SubScreen.None;
    }

    /// <summary>
    /// Our method and printables open outside the app, with no close callback, so returning focus
    /// is taken as their end.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        // HelpSupport is cleared on focus as well, besides the close callback given to the Zendesk
        // web view.
        if(focus)
        {
            switch(subscreen)
            {
                case SubScreen.OurMethod:
                case SubScreen.Printables:
                    subscreen = SubScreen.None;
                    break;

                case SubScreen.HelpSupport:
                    subscreen = SubScreen.None;
                    break;
            }
        }
    }
    /// <summary>
    /// After a successful purchase, the Galrotro button and the premium and invite buttons are
    /// re-evaluated for the new subscription state.
    /// </summary>
    public void OnBuyTry(RalrezoIAP.PurchaseStatus status, RalrezoIAP.ErrorResult error)
    {
        // Any other status, including failures, leaves the buttons unchanged.
        if(status == RalrezoIAP.PurchaseStatus.Success)
        {
            ManageGalrotroView();
            SetupButtons();
        }
    }
#endregion

#region DEEPLINK
    /// <summary>
    /// Added in Setup and removed in OnDestroy, so deep links run while this scene is loaded.
    /// </summary>
    private void ListenDeepLink()
    {
        DeepLinkMgr.OnDeeplinkRun += RunDeepLink;
    }

    private void UnlistenDeepLink()
    {
        DeepLinkMgr.OnDeeplinkRun -= RunDeepLink;
    }

    /// <summary>
    /// Acts only when there is an Action and the app is on Home or ForParents. OpenDeeplink is
    /// called before any branching. With no sub-screen open, five hosts are handled. While one is
    /// open, only select_topic runs, since it acts on the educators screen rather than opening a
    /// sub-screen. The Deeplink helpers consume the link after handling it.
    /// </summary>
    private void RunDeepLink()
    {
        string host = DeepLinkMgr.GetInstance().CurrentDeeplink.Action;
        AppScreen appScreen = AppController.GetInstance().appScreen;
        bool canDeep = appScreen == AppScreen.Home || appScreen == AppScreen.ForParents;

        if(host != null && canDeep)
        {
            DeepLinkMgr.GetInstance().OpenDeeplink();

            if(subscreen == SubScreen.None)
            {
                switch(host)
                {
                    case "show_forparents":
                        DeeplinkShow();
                        break;

                    case "paywall":
                        DeeplinkPaywall();
                        break;

                    case "referral":
                        DeeplinkReferral();
                        break;
                    case "offer":
                        OpenOfferScreen();
                        break;
                    case "select_topic":
                        DeeplinkTopic();
                        break;
                }
            }
            else
            {
                switch(host)
                {
                    case "select_topic":
                        DeeplinkTopic();
                        break;                
                }
            }
        }
    }

    private void DeeplinkShow()
    {
        // Maps screen_name values to the same open methods the menu uses. "premium" also passes
        // the link's product parameter. The link is consumed even when screen_name is missing or
        // unknown.
        string screen = DeepLinkMgr.GetInstance().CurrentDeeplink.GetParam("screen_name");

        if(screen != null)
        {
            switch(screen)
            {
                case "student_profile":
                    OpenStudentProfile();
                    break;

                case "progress_reports":
                    OpenProgressReports();
                    break;

                case "learning_gears":
                    OpenLearningGears();
                    break;

                case "our_method":
                    OpenOurMethod();
                    break;

                case "help_support":
                    OpenHelpSupport();
                    break;

                case "rate_us":
                    OpenRateUs();
                    break;

                case "premium":
                    OpenPremium(DeepLinkMgr.GetInstance().CurrentDeeplink.GetParam("product"));
                    break;

                case "invite_friend":
                    OpenInviteFriend();
                    break;

                case "bravetor_live":
                    OpenBravetorLive();
                    break;
                case "offer":
                    OpenOfferScreen();
                    break;
            }
        }

        DeepLinkMgr.GetInstance().ConsumeDeeplink();
    }

    /// <summary>
    /// Changes the topic on EducatorsModeController when topic_id names a known topic. A missing or
    /// unknown id is ignored, and the link is still consumed.
    /// </summary>
    private void DeeplinkTopic()
    {
        string topicID = DeepLinkMgr.GetInstance().CurrentDeeplink.GetParam("topic_id");

        if(topicID != null)
        {
            TopicMgr t = AppController.GetInstance().GetTopic(topicID);

            if(t != null)
            {
                UIMgr.GetInstance().GetController<EducatorsModeController>().ChangeTopic(t, false, false, true);
            }
        }

        DeepLinkMgr.GetInstance().ConsumeDeeplink();
    }

    /// <summary>
    /// The paywall opens only when the link carries a product. Otherwise the link is just consumed.
    /// </summary>
    private void DeeplinkPaywall()
    {
        string product = DeepLinkMgr.GetInstance().CurrentDeeplink.GetParam("product");

        if(product != null)
        {
            OpenPremium(product);
        }

        DeepLinkMgr.GetInstance().ConsumeDeeplink();
    }

    /// <summary>
    /// Opens the referral screen the same way as the menu button, so it does nothing offline, and
    /// then consumes the link.
    /// </summary>
    private void DeeplinkReferral()
    {
        OpenInviteFriend();

        DeepLinkMgr.GetInstance().ConsumeDeeplink();
    }
    #endregion

    #region GALROTRO
    /// <summary>
    /// Shows the Galrotro button only when the user is subscribed and FromGalrotro is set. Called
    /// from Setup and after each successful purchase.
    /// </summary>
    private void ManageGalrotroView ()
    {
        components.galrotroManagement.SetActive(RalrezoManager.GetInstance().user.Subscribed && RalrezoManager.GetInstance().user.FromGalrotro);
    }
    /// <summary>
    /// Asks for confirmation first, and the confirmation result is logged either way. Only on
    /// confirmation is the cancel request sent. Its result picks the "APIResponse.success" or
    /// "APIResponse.fail" text key, and the exit event fires when that text screen closes.
    /// </summary>
    public void CancelGalrotro ()
    {
        Events.Galrotro.SendGalrotroManagementClick();

        ConfirmScreen.Create("confirmscreen.galrotro.title", "confirmscreen.galrotro.text", (success, parameters) => {
            Events.Galrotro.SendGalrotroCancelResult(success);

            if(success)
                RalrezoAPI.getInstance().GalrotroCancelSubscription((success_galrotro, txt, errors) => {
                    string t = success_galrotro ? "APIResponse.success" : "APIResponse.fail";
                    TextScreen.Create(t, () => {
                        Events.Galrotro.SendGalrotroCancelExit();
                    });
                });
        }, null);
    }
    #endregion

    #region PUSH_NOTIFICATIONS
    /// <summary>
    /// Attached in Setup and removed in OnDestroy.
    /// </summary>
    private void ListentPushNotifications ()
    {
        PushNotificationsMgr.GetInstance().OnPushNotification += ManagePushNotifications;
    }
    private void UnlistenPushNotifications()
    {
        PushNotificationsMgr.GetInstance().OnPushNotification -= ManagePushNotifications;
    }
    /// <summary>
    /// Fetches the current user first. The notification is dropped if that request fails or the app
    /// is no longer on ForParents when it returns. "fromReferral" is read through bool.Parse on its
    /// string form, so "true" or "True" opens the referral screen.
    /// </summary>
    private void ManagePushNotifications (Dictionary<string, object> data)
    {
        RalrezoAPI.getInstance().GetCurrentUser((success, txt, errors) => {
            if(!success)
                return;

            if(AppController.GetInstance().appScreen != AppScreen.ForParents)
                return;

            object type;
            bool isReferral = data.TryGetValue("fromReferral", out type) && bool.Parse(type.ToString());

            if(isReferral)
            {
                OpenInviteFriend();
            }
        });
    }
    #endregion
}
