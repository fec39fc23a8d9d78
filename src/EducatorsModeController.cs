/*
 * Drives the educators home screen. It builds the topic list through its view, restores the last
 * topic and activity, and keeps the favorites list in PlayerPrefs. It also reacts to topic
 * scrolling, deeplinks, playlist exit and parental-gate results. Setup wires the view and actions
 * back to this controller, reads favorites, subscribes to outside events and then selects a topic.
 * ChangeTopic is the shared path for selection: it updates the highlight, the saved topic, the
 * title, both scrolls and a pending analytics flag, and SendChangeTopicEvent sends that flag once
 * scrolling settles. The static event subscriptions made in Setup are undone in Destroy.
 */
using DG.Tweening;
using Belsadex.Bravetor.Analytics;
using Belsadex.Bravetor.Core.Audio;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EducatorsModeController : IHome
{
    #region Instance vars

    public EducatorsModeComponents components;
    public EducatorsModeView view;
    public EducatorsModeActions actions;

    /// <summary>
    /// Topic item controllers in the order DrawTopics created them, so an index here is also the
    /// page index used on the topic scroll snap.
    /// </summary>
    public List<TopicItemController> topicItems;

    /// <summary>
    /// Set together by ChangeTopic(int); previousTopic takes the old current value even when the
    /// call returns early for the same topic.
    /// </summary>
    TopicItemController currentTopic;
    TopicItemController previousTopic;

    /// <summary>
    /// Raised with the new topic ID only after a real change (a different topic, or a forced one),
    /// not when the same topic is reselected.
    /// </summary>
    public event Action<string> OnTopicChange;

    /// <summary>
    /// Activity IDs in the order they were favorited, mirrored to the FAVORITES_LIST PlayerPrefs
    /// key after every add or remove.
    /// </summary>
    List<string> m_favoriteActivities;

    /// <summary>
    /// Set by ChangeTopic and cleared once SendChangeTopicEvent reports, so each change gives at
    /// most one analytics event.
    /// </summary>
    private bool sendTopicEvent;

    #endregion

    #region Awake / Start

    protected override void SetupOnAwake()
    {
        // Registers with UIMgr so other code can reach this controller; Destroy removes it.
        UIMgr.GetInstance().AddController<EducatorsModeController>(this);
    }

    protected override void Setup()
    {
        AudioEngine.Sound("Home/music", "Home_music").SetFormat(AudioFormat.aif).SetVolume(20).Loop(true).Play();
        // talking to DownloaderMgr
        DownloaderMgr.GetInstance().SetNewDownloadsPriority(false);

        // SetVariables must come first: it creates topicItems, which DrawTopics fills through
        // AddTopicItem, and sets the back references the view uses.
        SetVariables();
        ReadFavoritesFromPlayerPrefs();
        SubscribeEvents();

        view.DrawTopics();

        // Read before the content scroll's Init, whose first ChangeTopic saves the topic at its centre.
        TopicMgr lastTopicStored = AppController.GetInstance().GetLastTopic();

        components.contentScroll.Init();
        components.topicScrollSnap.Init();

        // Subscribe to event
        components.topicScrollSnap.onPageChange += OnTopicScrollChange;
        components.topicScrollSnap.onScrollStop += OnTopicScrollStop;

        // A stored topic wins; otherwise the first topic is used. Both calls pass initial true, so
        // the topic list plays InitialScrollAnimation.
        if (lastTopicStored != null)
        {
            components.topicScrollSnap.GetScroll().verticalNormalizedPosition = 1;
            ChangeTopic(lastTopicStored, true, true, true);
        }
        else
        {
            components.topicScrollSnap.GetScroll().verticalNormalizedPosition = 0;
            // Select the first topic
            ChangeTopic(AppController.GetInstance()._topics[0], true, true, true);
        }
        
        ActivityInterface lastActivity = AppController.GetInstance().GetLastActivity();
        // The last played activity's topic is selected again with initial true and moveScroll
        // false, so the content scroll goes to the activity rather than the topic's start. If that
        // topic is already current, ChangeTopic only re-highlights it, and the scroll still moves
        // to the activity.
        if (lastActivity != null)
        {
            ChangeTopic(lastActivity.GetTopicMgr(), false,true, false);
            components.contentScroll.MoveScrollToActivity(lastActivity.ID);
        }           

        // The favorites scroll is built from the list read earlier from PlayerPrefs.
        view.CreateFavorites(m_favoriteActivities);

        SetupLkLive();

        // OpenKidsMode is the back action while this screen is up, and it removes itself before
        // switching modes.
        AppController.AddBack(OpenKidsMode);
    }

    

    public override void Destroy()
    {
        // Runs before removal because a static event keeps its handlers' targets reachable and
        // would keep calling into this instance.
        UnsubscribeEvents();
        UIMgr.GetInstance().RemoveController<EducatorsModeController>();
        base.Destroy();
    }

    void SubscribeEvents()
    {
        // Each subscription here needs its match in UnsubscribeEvents.
        DownloaderMgr.OnCacheOverloaded +=  RefreshUI;
        ForParentsController.OnShow += view.DisableRender;
        ForParentsController.OnClose += view.EnableRender;
        DiskMgrController.OnDestroy += RefreshUI;
        ActivityPlaylistMgr.GetInstance().OnExit += OnExitPlaylist;
        MinigameTestMgr.GetInstance().SubscribeEvents(this);
    }



    void UnsubscribeEvents()
    {
        DownloaderMgr.OnCacheOverloaded -= RefreshUI;
        ForParentsController.OnShow -= view.DisableRender;
        ForParentsController.OnClose -= view.EnableRender;
        DiskMgrController.OnDestroy -= RefreshUI;
        ActivityPlaylistMgr.GetInstance().OnExit -= OnExitPlaylist;
        MinigameTestMgr.GetInstance().UnsubscribeEvents(this);
    }

    #endregion

    #region Lifecycle

    public override void Show()
    {
        // OpenForParentsSuccess stops this track, so Show starts it again with the same settings
        // as Setup.
        AudioEngine.Sound("Home/music", "Home_music").SetFormat(AudioFormat.aif).SetVolume(20).Loop(true).Play();
        base.Show();
    }

    #endregion

    #region Update

    void Update()
    {
        // Polls for the deferred topic analytics event.
        SendChangeTopicEvent();
    }

    #endregion


    /// <summary>
    /// Unity calls this after a scene load. It points the home canvas at the new main camera in the
    /// Home scene, or in HomeExperiment when the ScrollAtRight experiment is active.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        if (SceneManager.GetActiveScene().name == "Home")
        {
            components.homeCanvas.worldCamera = Camera.main;
        }
        if (ExperimentMgr.GetInstance().inExperiment("ScrollAtRight"))
        {
            if (SceneManager.GetActiveScene().name == "HomeExperiment")
            {
                components.homeCanvas.worldCamera = Camera.main;
            }
        }
    }

    #region TopicItem

    public TopicItemController GetTopicItem(string topicID)
    {
        // Returns null when no item has that ID.
        TopicItemController topicItemCtrl = topicItems.Find(item => item.topic.ID == topicID);

        return topicItemCtrl;
    }

    public TopicItemController GetTopicItem(int index)
    {
        // Throws for an index outside topicItems.
        return topicItems[index];
    }

    #endregion

    #region ActivityItem

    public GameObject GetActivityItem(string activityID)
    {
        return components.contentScroll.GetActivityItem(activityID);
    }
    #endregion
    #region Topic Items

    public TopicItemController GetCurrentTopicItem()
    {
        return currentTopic;
    }

    public TopicItemController GetPreviousTopicItem()
    {
        return previousTopic;
    }

    public int GetTopicItemIndex(TopicItemController topicItem)
    {
        // Returns -1 when the item is not in the list, including for null.
        return topicItems.IndexOf(topicItem);
    }

    #endregion


    #region Actions

    public void OpenKidsMode()
    {
        AppController.RemoveBack(OpenKidsMode);
        AppController.GetInstance().SwitchHomeMode();
    }

    public void ShowFavorites()
    {
        // Does nothing when favorites are already open, so the enter event is sent once per
        // opening.
        if (!components.favoritesNode.activeInHierarchy)
        {
            view.ShowFavorites();
            components.favoritesScroll.RefreshUI();
            components.favoritesEmptyIcon.SetActive(m_favoriteActivities.Count == 0);
            Events.Favorites.SendFavoritesEnter();
        }
    }

    public void HideFavorites()
    {
        view.HideFavorites();
        // A forced refresh resettles the topic scroll on the current topic even when no page
        // change is needed.
        view.RefreshUI(true);
    }

    public void AddFavorite(ActivityItemController aic)
    {
        string activityId = aic.activity.ID;
        // The list takes the ID as given. An ID added twice is stored twice, and each
        // RemoveFavorite call removes one copy.
        m_favoriteActivities.Add(activityId);
        UpdateFavoritesListInPlayerPrefs();
        view.AddFavorite(activityId);
        view.AnimateFavorite(aic);
    }

    public void RemoveFavorite(string activityId)
    {
        m_favoriteActivities.Remove(activityId);
        UpdateFavoritesListInPlayerPrefs();
        view.RemoveFavorite(activityId);
        
        components.favoritesEmptyIcon.SetActive(m_favoriteActivities.Count == 0);
    }

    public bool IsFavorite(string activityId)
    {
        return m_favoriteActivities.Contains(activityId);
    }

    /// <summary>
    /// The selection and highlight always change first. The call then stops if the topic equals the
    /// previous one and force is false. Otherwise it hides the marker, saves the topic, raises
    /// OnTopicChange, updates the title, moves the topic scroll and, if moveScroll is set, the
    /// content scroll, then flags the analytics event. Example: selecting index 2 while 2 is
    /// current, with force false, only re-highlights item 2.
    /// </summary>
    public void ChangeTopic(int index, bool animated = true, bool initial = false, bool force = false, bool moveScroll = true)
    {
        // Throws for an out-of-range index.
        TopicItemController topicItem = topicItems[index];
        previousTopic = GetCurrentTopicItem();
        currentTopic = topicItem;

        view.SetTopicSelected(topicItem);

        // Compared by topic ID. previousTopic is null on the first call, so the first selection
        // never returns here.
        if (GetPreviousTopicItem() != null && GetPreviousTopicItem().topic.ID == topicItem.topic.ID && !force)
        {
            return;
        }

        // Stays hidden until the topic scroll settles; OnScrollTransitionComplete or
        // OnTopicScrollStop shows it again.
        components.selectedMarker.SetActive(false);

        AppController.GetInstance().SaveLastTopic(GetCurrentTopicItem().topic.ID);

        if(OnTopicChange!=null)
        {
            OnTopicChange(topicItem.topic.ID);
        }

        view.RefreshTopbar(topicItem);

        // With initial set, the sweep from the top runs and ignores animated. Otherwise
        // MoveTopicScroll skips the move when the scroll already shows that page.
        if (!initial)
        {
            view.MoveTopicScroll(index, animated);
        }
        else
            view.InitialScrollAnimation(index);

        if (moveScroll)
        {
            view.MoveContentScroll(topicItem.topic);
        }
            
        sendTopicEvent = true;
    }

    /// <summary>
    /// Looks the topic up by ID, and an unknown topic does nothing, not even hiding favorites.
    /// force is always false on this path, so reselecting the current topic only re-highlights it,
    /// though favorites are still hidden.
    /// </summary>
    public void ChangeTopic(TopicMgr topic, bool animated = true, bool initial = false, bool moveScroll = true)
    {
        int index = topicItems.FindIndex(obj => obj.topic.ID == topic.ID);
        if (index != -1)
        {
            ChangeTopic(index, animated, initial, false, moveScroll);
            HideFavorites();
        }
    }

    public void SendChangeTopicEvent()
    {
        if (GetCurrentTopicItem() == null) return;

        // Waits until the pointer is up, the content scroll has stopped and the current topic
        // differs from the previous one. Dragging through several topics therefore reports only
        // the one it rests on.
        if (!Input.GetMouseButton(0)
            && sendTopicEvent && components.contentScroll.scroll.GetVelocity() == 0
            && GetPreviousTopicItem() != GetCurrentTopicItem())
        {
            sendTopicEvent = false;
            Events.Home.SendTopicSelect(GetCurrentTopicItem().topic.ID, "scroll");
        }
    }

    public void AddTopicItem(TopicItemController topicItem)
    {
        topicItems.Add(topicItem);
        components.topicScrollNotifyVisible.AddChild(topicItem);
    }

    public void OpenForParents(bool parentalControl = true)
    {
        AudioEngine.Sound("Home/Button", "Button").SetFormat(AudioFormat.aif).Play();
        if (parentalControl)
        {
            // The gate result is sent to analytics either way, and For Parents opens only on
            // success. Deeplinks pass false to skip the gate.
            ParentalControl.Create((success, parameters) =>
            {
                Events.Home.SendParentsParentalControl("educatorsmode", success);
                if (success)
                    OpenForParentsSuccess();
            }, new object[0]);
        }
        else
        {
            OpenForParentsSuccess();
        }
    }

    public void OpenDownloaderMgr()
    {
        DiskMgrController.Open("launcher");
    }

    /// <summary>
    /// Handler for DownloaderMgr.OnCacheOverloaded and DiskMgrController.OnDestroy.
    /// </summary>
    public override void RefreshUI()
    {
        view.RefreshUI();
        components.favoritesScroll.RefreshUI();

    }
    /// <summary>
    /// Set by OnExitPlaylist and returned by GetCurrentActivity; null until a playlist has exited.
    /// </summary>
    ActivityInterface lastActivityStored = null;
    public override ActivityInterface GetCurrentActivity()
    {    
        return lastActivityStored;
    }

    /// <summary>
    /// Dragging clears every highlight and hides the marker; OnTopicScrollChange then selects the
    /// page it lands on.
    /// </summary>
    public void OnTopicScrollDragBegin()
    {
        components.selectedMarker.SetActive(false);
        view.ResetTopicsSelected();
    }

    void OnTopicScrollChange()
    {
        int index = components.topicScrollSnap.GetCurrentPage();

        // Not initial, and the scroll is already on this page, so MoveTopicScroll does nothing and
        // only the content scroll follows.
        ChangeTopic(index, false, false, false, true);
    }

    void OnTopicScrollStop()
    {
        components.selectedMarker.SetActive(true);
    }

    #endregion

    void SetVariables()
    {
        view.controller = this;
        actions.controller = this;
        // A new list on each Setup, filled by AddTopicItem during DrawTopics.
        topicItems = new List<TopicItemController>();
    }

    protected override void SendEnterEvent()
    {
        Events.Home.SendLauncherEnter(Events.Value.EducatorsMode.ToString());
    }

    protected override void SetupEventContext()
    {
        Events.SetContextParam(Events.Context.Activity, Events.Parameter.Source, Events.Value.Educators);
        Events.SetContextParam(Events.Context.Launcher, Events.Parameter.Source, Events.Value.Educators_Launcher);
        Events.SetContextParam(Events.Context.Rate_Us_Reward, Events.Parameter.Source, "launcher");
        Events.SetContextParam(Events.Context.ForParents, Events.Parameter.Source, "launcher");
    }

    /// <summary>
    /// Rewrites the whole list with each ID followed by '|'; for example, ["a", "b"] becomes
    /// "a|b|", and an empty list writes an empty string.
    /// </summary>
    void UpdateFavoritesListInPlayerPrefs()
    {
        string favorites = string.Empty;

        for (int i = 0; i < m_favoriteActivities.Count; ++i)
        {
            favorites += m_favoriteActivities[i] + "|";
        }

        PlayerPrefs.SetString("FAVORITES_LIST", favorites);
    }

    void ReadFavoritesFromPlayerPrefs()
    {
        m_favoriteActivities = new List<string>();

        // "a|b|" splits to ["a", "b", ""], and an unset key gives one empty entry; empty entries
        // are skipped. An ID containing '|' would come back as two entries.
        string[] favorites = PlayerPrefs.GetString("FAVORITES_LIST").Split('|');

        for (int i = 0; i < favorites.Length; ++i)
        {
            if (favorites[i] != string.Empty)
            {
                m_favoriteActivities.Add(favorites[i]);
            }
        }
    }

    void OpenForParentsSuccess()
    {
        ForParentsController.Open();
        // The music stays off while For Parents is open; Show plays it again.
        AudioEngine.StopSound("Home_music");
    }

    protected override void RunDeepLink()
    {
        var deeplink = DeepLinkMgr.GetInstance().CurrentDeeplink.Action;
        var appScreen = AppController.GetInstance().appScreen;
        bool isHome = appScreen == AppScreen.Home;

        // Acts only when a deeplink action is pending and the app is on the home screen.
        if (deeplink != null && isHome)
        {
            // Marked opened before dispatch. Only the activity and topic handlers call
            // ConsumeDeeplink; the For Parents cases do not.
            DeepLinkMgr.GetInstance().OpenDeeplink();
            switch (deeplink)
            {
                case "launch_activity":
                    DeeplinkActivity();
                    break;
                case "select_topic":
                    DeeplinkTopic();
                    break;
                case "show_forparents":
                case "paywall":
                case "referral":
                case "offer":
                    // All of these actions open For Parents without the parental gate.
                    OpenForParents(false);
                    break;
            }
        }
    }

    void DeeplinkActivity()
    {
        string activityID = DeepLinkMgr.GetInstance().CurrentDeeplink.GetParam("activity_id");
        // A missing ID, an unknown activity or an unplayable one is ignored, but the deeplink is
        // consumed in every case.
        if (activityID != null)
        {
            ActivityInterface activity = AppController.GetInstance().GetActivity(activityID);
            if (activity != null && IsActivityPlayable(activity))
            {
                activity.EnterActivity(false);
            }    
        }        
        DeepLinkMgr.GetInstance().ConsumeDeeplink();
    }

    void DeeplinkTopic()
    {
        string topicID = DeepLinkMgr.GetInstance().CurrentDeeplink.GetParam("topic_id");
        if (topicID != null)
        {
            TopicMgr topic = AppController.GetInstance().GetTopic(topicID);
            if (topic != null)
            {
                // Not animated and not initial, and the content scroll moves; the overload also
                // hides favorites.
                ChangeTopic(topic, false, false, true);
            }
        }
        DeepLinkMgr.GetInstance().ConsumeDeeplink();
    }

    void OnExitPlaylist(ActivityInterface lastActivity, bool completed, bool lastActivityFullScreen)
    {
        lastActivityStored = lastActivity;
    }

    public void OnClickLkLive()
    {
        // Config is read when the gate answers, and missing keys fall back to empty strings. The
        // result is reported, and the teaser opens full screen only on success.
        ParentalControl.Create((success, parameters) =>
        {
            JSON lkLiveJson = ConfigJSONReader.getFeature("lkLive");
            string url = lkLiveJson.ToString("learnMoreVideo", "");
            string schedulingURL = lkLiveJson.ToString("schedulingURL", "");

            Events.LKLiveScheduling.SendParentalControl("educatorsmode", success);
            if (success)
            {
                LKLiveTeaserController lk = LKLiveTeaserController.Open(LKLiveTeaserController.ScreenType.Fullscreen);
                lk.Setup(url, schedulingURL);
            }
        }, null);
    }

    void SetupLkLive()
    {
        JSON lkLiveJson = ConfigJSONReader.getFeature("lkLive");
        // Matches the user's country in lower case, so the config entries must be lower case to
        // match; the button is shown only on a match.
        List<string> availableCountries = new List<string>(lkLiveJson.ToArray<string>("countries"));
        if (availableCountries.Contains(RalrezoManager.GetInstance().user.country.ToLower()))
        {
            components.lkLiveButton.SetActive(true);
        }
        else
        {
            components.lkLiveButton.SetActive(false);
        }
    }
}
