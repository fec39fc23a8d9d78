/*
 * Decides whether to show a word test after an activity, and builds it. DownloadAssets must run
 * first for an activity, because TryCreate shows a test only once that activity's cached resource
 * batch has finished. TryCreate is called directly, or when a home controller subscribed through
 * SubscribeEvents raises OnShow. Each attempt on an activity with enough playable words advances a
 * counter. A test appears on every MIN_TIMES_TO_SHOW-th attempt, and for raw videos only if enough
 * of the video was watched. Start resets the counter and lets the remote feature config override
 * the default thresholds.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton class to manage every action related to the minigame tests. These tests are shown periodically during lessons.
/// </summary>
public class MinigameTestMgr : ILogicMgr {
    /// <summary>
    /// Feature name and keys read by FetchFromConfig; a key missing from the config keeps the
    /// default below.
    /// </summary>
    private const string FEATURE_MINIGAMETEST = "minigameTest";
    private const string FEATURE_KEY_MIN_VIDEO_COMPLETE_TO_SHOW = "minVideoCompleteToShow";
    private const string FEATURE_KEY_MIN_TIMES_TO_SHOW = "minTimesToShow";

    /// <summary>
    /// These are static, so values loaded by Start are seen through the static getters everywhere.
    /// </summary>
    private static float m_MIN_VIDEO_COMPLETE_TO_SHOW = 0.6f;
    private static int m_MIN_TIMES_TO_SHOW = 3;

    public static float MIN_VIDEO_COMPLETE_TO_SHOW {
        get { return m_MIN_VIDEO_COMPLETE_TO_SHOW; }
    }

    public static int MIN_TIMES_TO_SHOW {
        get { return m_MIN_TIMES_TO_SHOW; }
    }

    /// <summary>
    /// Counts TryCreate calls on activities that pass CanPlayTest; only Start resets it.
    /// </summary>
    private int m_tryShowTimes;
    private MinigameTest m_currentTest;

    /// <summary>
    /// Download batches keyed by activity ID. Entries are added here and never removed, so a batch
    /// is reused on later visits.
    /// </summary>
    private Dictionary<string, ResourcesMgr.BatchObject> m_batches = new Dictionary<string, ResourcesMgr.BatchObject>();

    public static MinigameTestMgr GetInstance() {
        return AppMgr.GetInstance().GetMinigameTestMgr();
    }

    public override void Start()
    {
        this.m_tryShowTimes = 0;
        this.FetchFromConfig();
    }

    public void SubscribeEvents(IHome homeController) {
        homeController.OnShow += new IHome.OnShowDelegate(this.OnHomeModeShow);
    }

    public void UnsubscribeEvents(IHome homeController) {
        homeController.OnShow -= new IHome.OnShowDelegate(this.OnHomeModeShow);
    }

    public bool TryCreate(ActivityInterface activity) {
        // ShouldCreate reads the counter before it is incremented below. With MIN_TIMES_TO_SHOW at
        // 3, the attempts at counter 0, 3 and 6 (the first, fourth and seventh) can show a test.
        bool shouldCreate = this.ShouldCreate(activity);
        if (shouldCreate) {
            this.Create(activity);
        }

        if (this.CanPlayTest(activity)) {
            this.m_tryShowTimes ++;
        }

        return shouldCreate;
    }

    private bool ShouldCreate(ActivityInterface activity) {
        ResourcesMgr.BatchObject batch = null;
        // With no batch, DownloadAssets was never called for this activity; with an unfinished
        // batch, assets may be missing. Both cases refuse.
        if (this.m_batches.TryGetValue(activity.ID, out batch)) {
            if (!batch.IsDone()) {
                return false;
            }
        } else {
            return false;
        }

        bool shouldShow = this.m_tryShowTimes % MinigameTestMgr.MIN_TIMES_TO_SHOW == 0 && this.CanPlayTest(activity);
        // For raw videos the watched fraction must also reach MIN_VIDEO_COMPLETE_TO_SHOW, 0.6 by
        // default: 40 s of a 60 s video gives 0.67 and passes. If neither the kids nor the
        // educators controller is found, the fraction stays 0 and the test is refused.
        if (activity is ActivityVideoRaw) {
            
            float completePercentage = 0f;

            KidsModeController controllerKids = UIMgr.GetInstance().GetController<KidsModeController>();
            EducatorsModeController controllerEducators = UIMgr.GetInstance().GetController<EducatorsModeController>();

            if (controllerKids != null) {
                KidsVideoController videoController = controllerKids.kidsVideo;
                completePercentage = videoController.GetAccumulatedPlayTime() / videoController.GetTotalTime();
            } else if (controllerEducators != null) {
                completePercentage = ActivityPlaylistMgr.GetInstance().LastVideoDuration / ActivityPlaylistMgr.GetInstance().LastVideoTotalDuration;
            }

            shouldShow = shouldShow && completePercentage >= MinigameTestMgr.MIN_VIDEO_COMPLETE_TO_SHOW;
        }

        return shouldShow;
    }

    private void Create(ActivityInterface activity) {
        int level = RalrezoManager.GetInstance().user.getCurrentChild().GetLevelForTopic(activity.GetTopicName());

        // Hardcoded since we only have one type of test at the moment.
        string testToLoad = this.GetTestResourcePath(activity);
        MinigameTest testPrefab = ResourcesMgr.instance.LoadFromResources<MinigameTest>(testToLoad);

        // The canvas settings are written on the loaded prefab before instantiation, so the copy
        // inherits them.
        Canvas canvas = testPrefab.GetComponent<Canvas>();
        canvas.worldCamera = Camera.main;
        canvas.sortingOrder = 100;

        this.m_currentTest = GameObject.Instantiate(testPrefab);
        this.m_currentTest.Init(level, activity);

        // Marks the test as the current popup; Close undoes this through ClosePopup.
        UIMgr.GetInstance().CurrentPopup = UIPopupName.MinigameTest;
    }

    public void Close()
    {
        // With no test open, only the popup is closed.
        if (this.m_currentTest != null) {
            GameObject.Destroy(this.m_currentTest.gameObject);
            this.m_currentTest = null;
        }

        UIMgr.GetInstance().ClosePopup();
    }

    public void DownloadAssets(ActivityInterface activity) {
        if (this.CanPlayTest(activity)) {
            ResourcesMgr.BatchObject batch = this.GetBatchForActivity(activity);
            // Only activities that pass CanPlayTest get a batch, and a batch that is already
            // downloading is not restarted.
            if (!batch.IsDownloading()) {
                batch.Download(null);
            }
        }
    }

    private ResourcesMgr.BatchObject GetBatchForActivity(ActivityInterface activity) {
        ResourcesMgr.BatchObject batch = null;

        if (!this.m_batches.TryGetValue(activity.ID, out batch)) {
            batch = ResourcesMgr.instance.CreateBatch();

            // Adds an image URL and a sound URL per word, so a batch holds twice as many URLs as
            // the activity has words.
            for (int i = 0; i < activity.words.Count; i++) {
                batch.AddURL(activity.words[i].imageURL, DownloaderMgr.TypeResource.IMAGE);
                batch.AddURL(activity.words[i].audioURL, DownloaderMgr.TypeResource.SOUND);
            }

            this.m_batches.Add(activity.ID, batch);
        }

        return batch;
    }

    private string GetTestResourcePath(ActivityInterface activity) {
        return this.GetTestResourcePath("puzzle");
    }

    /// <summary>
    /// Only the "puzzle" id maps to a prefab path; any other id returns null.
    /// </summary>
    private string GetTestResourcePath(string testId) {
        string path = null;
        switch (testId) {
            case "puzzle":
                path = "Interface/MinigameTest/UI - Minigame Test Puzzle";
                break;
        }

        return path;
    }

    private bool CanPlayTest(ActivityInterface activity) {
        // An activity needs at least four words, and every word must report assets for the test.
        bool hasEnoughWords = activity.words.Count >= 4;
        bool hasValidWordAssets = activity.words.TrueForAll((Belsadex.Bravetor.Model.Word word) => {
            return word.HasAssetsToPlayTest();
        });

        return hasEnoughWords && hasValidWordAssets;
    }

    #region Model callbacks

    private void OnHomeModeShow() {
        // Looks up the current home controller through UIMgr rather than using the one that raised
        // OnShow.
        IHome currentHome = UIMgr.GetInstance().GetController<IHome>();

        ActivityInterface currentActivity = currentHome.GetCurrentActivity();
        MinigameTestMgr.GetInstance().TryCreate(currentActivity);
    }

    #endregion

    private void FetchFromConfig() {
        JSON config = ConfigJSONReader.getFeature(FEATURE_MINIGAMETEST);
        // A missing feature or key leaves the current static value unchanged.
        if (config != null) {
            if (config.fields.ContainsKey(FEATURE_KEY_MIN_VIDEO_COMPLETE_TO_SHOW)) {
                MinigameTestMgr.m_MIN_VIDEO_COMPLETE_TO_SHOW = config.ToFloat(FEATURE_KEY_MIN_VIDEO_COMPLETE_TO_SHOW);
            }

            if (config.fields.ContainsKey(FEATURE_KEY_MIN_TIMES_TO_SHOW)) {
                MinigameTestMgr.m_MIN_TIMES_TO_SHOW = config.ToInt(FEATURE_KEY_MIN_TIMES_TO_SHOW);
            }
        }
    }
}
