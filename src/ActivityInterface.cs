/*
 * Defines the shared model for an activity. Fill reads common fields from a JSON entry and hands
 * type-specific fields to the subclass through FillActivity. It then restores per-activity play
 * statistics from a PlayerPrefs store shared by every instance. Download state is tracked through
 * lazily built resource batches: GetBatch wraps the subclass's CreateBatch, GetBatchUI holds the
 * icon, and GetBatchAll merges both. EnterActivity records analytics and the play count, then
 * hands this activity to the playlist manager and starts the playlist. Factory maps a type string
 * to a concrete subclass, and Fill must run before status, download or play calls, since they key
 * on ID and the parsed fields.
 */
using Belsadex.Bravetor.Model;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Belsadex.Bravetor.Analytics;

public abstract class ActivityInterface
{
    private const string FEATURE_ACTIVITY_CONFIG = "activityConfig";
    private const string FEATURE_KEY_NEW_DAYS_OLD = "newDaysOld";
    private const int NEW_DAYS_OLD_DEFAULT = 21;
    
    // Time in days to consider the activity as new to the user (default 21).
    private static int? m_NEW_DAYS_OLD = null;
    /// <summary>
    /// Read once from the activityConfig feature and cached in a static shared by all activities. A
    /// missing feature or a missing newDaysOld key both yield 21, and later config changes are not
    /// picked up.
    /// </summary>
    public static int NEW_DAYS_OLD
    {
        get
        {
            if (m_NEW_DAYS_OLD == null)
            {
                JSON activityConfig = ConfigJSONReader.getFeature(FEATURE_ACTIVITY_CONFIG);
                if (activityConfig != null)
                {
                    m_NEW_DAYS_OLD = activityConfig.fields.ContainsKey(FEATURE_KEY_NEW_DAYS_OLD) ? activityConfig.ToInt(FEATURE_KEY_NEW_DAYS_OLD) : NEW_DAYS_OLD_DEFAULT;
                }
                else
                    m_NEW_DAYS_OLD = NEW_DAYS_OLD_DEFAULT;
            }

            return (int) m_NEW_DAYS_OLD;
        }
    }

    private string _id;
    private string _iconURL;
    private Color _bgColor;
    private Color _textColor;
    private bool _hidden;
    private string _displayName;
    private string _name;
    private int _order;
    private string _sceneName;

    public CategoryMgr _categoryManager;
    private LockedType _lockedType;
    private string _type;
    private string _buttonSize;
    private bool _isGift;

    /// <summary>
    /// Set by the download methods and UpdateDownloadStatus; subclasses redefine what an
    /// undownloaded state means, e.g. video types use READY_FOR_STREAMING.
    /// </summary>
    public DownloadStatus downloadStatus;
    /// <summary>
    /// Parsed in Fill from timeStatus, defaulting to NORMAL; NEW makes IsNew true for an unplayed
    /// activity regardless of its age.
    /// </summary>
    public TimeStatus timeStatus;

    /// <summary>
    /// Lazily created caches: batchDownload holds the activity's own content, batchDownloadUI its
    /// icon, and batchDownloadAll a batch containing both.
    /// </summary>
    protected ResourcesMgr.BatchObject batchDownload;
    protected ResourcesMgr.BatchObject batchDownloadAll;
    protected ResourcesMgr.BatchObject batchDownloadUI;

    public delegate void OnDownloadDelegate();
    /// <summary>
    /// Raised by DownloadCallback when a base-path batch load finishes, whether or not the content
    /// ended up downloaded.
    /// </summary>
    public event OnDownloadDelegate OnDownload;

    private bool _alwaysDownload;
    private string _partner;
    private JSON _activityData;
    protected string _previewURL;

    public enum DownloadStatus { READY, READY_FOR_STREAMING, TO_DOWNLOAD, DOWNLOADING }
    public enum LockedType { INITIAL, PREMIUM, COMING_SOON, NOT_ENABLED }
    public enum TimeStatus { NEW, NORMAL, OLD }

    DateTime _timeActivating;

    List<Word> m_words;

    public ActivityInterface(CategoryMgr c)
    {
        _categoryManager = c;
    }

    /// <summary>
    /// All activities share this one PlayerPrefs key; its value is a JSON object keyed by activity
    /// ID, each entry holding that activity's status fields.
    /// </summary>
    private string KEY_PLAYERPREFS = "ACTIVITIES_STATUS";
    public static readonly string KEY_TIME_STATUS = "Time_Status";
    public static readonly string KEY_GIFT_GIVEN = "Gift_Given";
    public static readonly string KEY_TIMES_PLAYED = "Times_Played";

    /// <summary>
    /// Leaves the status untouched while a download is in progress so the pending load callback
    /// decides it; otherwise READY or TO_DOWNLOAD follows the batch's downloaded flag.
    /// </summary>
    public virtual void UpdateDownloadStatus()
    {
        if (downloadStatus != DownloadStatus.DOWNLOADING)
        {
            downloadStatus = GetBatch().IsDownloaded()
                ? DownloadStatus.READY
                : DownloadStatus.TO_DOWNLOAD;
        }
    }

    /// <summary>
    /// Download activity, you pass if you don't need the whole activity and you want just the cover for example for instant play.
    /// </summary>
    public virtual void Download(bool onlyDownload = false)
    {
		DownloadInternal(GetBatch(), onlyDownload);
    }

	/// <summary>
	/// Downloads the combined icon-plus-content batch instead of only the content batch.
	/// </summary>
	public void DownloadAll()
	{
		DownloadInternal(GetBatchAll());
	}
	
	/// <summary>
	/// Marks DOWNLOADING at once but starts a load only if the batch isn't already loading, so
	/// repeated calls don't stack loads. The callback settles the status, raises OnDownload and
	/// disposes the loaded batch object.
	/// </summary>
	private void DownloadInternal(ResourcesMgr.BatchObject batchToDownload, bool onlyDownload = false)
	{
		downloadStatus = DownloadStatus.DOWNLOADING;

		if (!batchToDownload.IsDownloading())
			batchToDownload.Load(delegate(ResourcesMgr.BatchObject obj)
            {
                if (obj.IsDownloaded())
                {
                    downloadStatus = DownloadStatus.READY;
                }
                else
                {
                    downloadStatus = DownloadStatus.TO_DOWNLOAD;
                }

                DownloadCallback();
                obj.Dispose();
            }, onlyDownload);
    }

    //ACTIVITY METHODS
    #region H GETTERS

    public string ID
    {
        get { return _id; }
    }

    public string IconURL
    {
        get { return _iconURL; }
    }

    public bool Hidden
    {
        get { return _hidden; }
    }

    /// <summary>
    /// Background color that is used for the UI Stripe of the activity
    /// </summary>
    public Color ColorBackground
    {
        get { return _bgColor; }
    }

    /// <summary>
    /// Text color for the UI Stripe of the activity
    /// </summary>
    public Color ColorText
    {
        get { return _textColor; }
    }

    /// <summary>
    /// Title that gets displayed for the activity
    /// </summary>
    public string DisplayName
    {
        get { return _displayName; }
    }

    /// <summary>
    /// Reference name that is given in the JSON of Home to play the activity.
    /// </summary>
    public string Name
    {
        get { return _name; }
    }

    /// <summary>
    /// Refers to the order that appears the activity in the UI, from low number at top to the highest at bottom.
    /// </summary>
    public int Order
    {
        get { return _order; }
    }

    /// <summary>
    /// This locked type refers if the activity is locked, and if it's locked, what kind of lock it has.
    /// </summary>
    public LockedType LockType
    {
        get { return _lockedType; }
    }

    /// <summary>
    /// Type of activity
    /// </summary>
    public string Type
    {
        get { return _type; }
    }

    /// <summary>
    /// These are 3 types of size: small, normal, large
    /// </summary>
    public string ButtonSize
    {
        get { return _buttonSize; }
    }

    /// <summary>
    /// Name of the scene that if the activity contains, it has to be named correctly.
    /// </summary>
    public string SceneName
    {
        get { return _sceneName; }
    }

    public bool Gift
    {
        get { return _isGift; }
    }

    public bool AlwaysDowload
    {
        get { return _alwaysDownload; }
    }

    public string Partner
    {
        get { return _partner; }
    }

    public JSON Data { get { return _activityData; } }

    public string PreviewURL
    {
        get
        {
            // Prefers the local copy of the preview video once it has been downloaded; otherwise
            // returns the remote URL as given.
            if (ResourcesMgr.instance.IsDownloaded(_previewURL))
            {
                return ResourcesMgr.instance.GetLocalURL(_previewURL);
            }

            return _previewURL;
        }
    }

    public DateTime TimeActivating
    {
        get { return _timeActivating; }
    }

    public List<Word> words
    {
        get { return m_words; }
    }
    #endregion

    /// <summary>
    /// Subclasses describe their downloadable content here; GetBatch calls it at most once per
    /// instance and caches the result.
    /// </summary>
    public abstract ResourcesMgr.BatchObject CreateBatch();

    /// <summary>
    /// This method fills the information for the activity base on a JSON.
    /// It reads all the general varaibles mention in the H GETTERS, and also calls a base method FillActivity which will pull the specific varaiables to the activity.
    /// </summary>
    public void Fill(JSON js) 
    {
        // Missing fields fall back to empty strings, 0 or false.
        _id = js.ToString("id", string.Empty);
        _order = js.ToInt("order", 0);
        _iconURL = js.ToString("iconUrl", string.Empty);
        _hidden = js.ToBoolean("hidden", false);

        // Color parsing is handed to RunOnMainThread rather than done inline; an empty bgColor
        // takes the topic's secondary color.
        RalrezoManager.RunOnMainThread(() =>
        {
            string temp = js.ToString("bgColor", string.Empty);
            if (string.IsNullOrEmpty(temp))
                _bgColor = _categoryManager._topicManager.SecondaryColor;
            else
                ColorUtility.TryParseHtmlString(temp, out _bgColor);
        });

        //this if is to avoid missing 730 error for old studies
        if (js.fields.ContainsKey("textColor"))
        {
            // Without a textColor key the field keeps Color's default all-zero value; with an
            // empty one it takes the topic's primary color.
            RalrezoManager.RunOnMainThread(() =>
            {
                string temp = js.ToString("textColor", string.Empty);
                if (string.IsNullOrEmpty(temp))
                    _textColor = _categoryManager._topicManager.PrimaryColor;
                else
                    ColorUtility.TryParseHtmlString(temp, out _textColor);
            });	
        }

        _name = js.ToString("name", string.Empty);
        _displayName = js.ToString("displayName", string.Empty);
        // An empty displayName falls back to name, e.g. name "puzzle" with no displayName displays
        // as "puzzle".
        if (string.IsNullOrEmpty(_displayName))
            _displayName = _name;

        // The integer maps onto LockedType by position: 0 INITIAL, 1 PREMIUM, 2 COMING_SOON, 3
        // NOT_ENABLED.
        _lockedType = (LockedType)js.ToInt("locked", 0);

        // The ActivityStatus experiment can override the lock read from JSON; the initial list is
        // checked second, so an ID listed in both ends as INITIAL.
        if (ExperimentMgr.GetInstance().inExperiment("ActivityStatus"))
        {
            JSON validation = ExperimentMgr.GetInstance().getExperiment("ActivityStatus");
            List<string> fremiumList = new List<string>();
            fremiumList.AddRange(validation.ToArray<string>("premium"));
            if (fremiumList.Contains(_id))
                _lockedType = LockedType.PREMIUM;

            List<string> initialList = new List<string>();
            initialList.AddRange(validation.ToArray<string>("initial"));
            if (initialList.Contains(_id))
                _lockedType = LockedType.INITIAL;
        }

        _type = js.ToString("type", string.Empty);
        _buttonSize = js.ToString("buttonSize", string.Empty);
        if (string.IsNullOrEmpty(_buttonSize))
            _buttonSize = "small";
        _sceneName = js.ToString("sceneName", string.Empty);

        // Enum.Parse is case-sensitive and throws on unrecognized text, so timeStatus must be
        // exactly NEW, NORMAL or OLD; an absent key means NORMAL.
        if (js.fields.ContainsKey("timeStatus"))
            timeStatus = (TimeStatus)Enum.Parse(typeof(TimeStatus), js.ToString("timeStatus", string.Empty));
        else
            timeStatus = TimeStatus.NORMAL;

        _timeActivating = ExtendedMethods.TimeStampToDate(js.ToLong("time_activating", 0));

        // FillActivity runs after the base fields such as ID and Hidden are set, which subclasses
        // rely on, and before alwaysDownload, preview and words are read.
        FillActivity(js);
        _alwaysDownload = js.ToBoolean("alwaysDownload");
        _partner = js.ToString("partner");
        _activityData = js.ToJSON("activity_data");
        _previewURL = js.ToString("preview_video");
        // A top-level preview_video wins; otherwise the one inside activity_data is used.
        if (string.IsNullOrEmpty(_previewURL))
        {
            _previewURL = _activityData.ToString("preview_video");
        }

        m_words = new List<Word>();
        string[] wordsJs = js.ToArray<string>("words");
        // Word keys that WordsMgr can't resolve are dropped, so words can be shorter than the JSON
        // array.
        for (int i = 0; i < wordsJs.Length; i++)
        {
            Word wordOutput = WordsMgr.GetWord(wordsJs[i]);
            if (wordOutput != null)
                m_words.Add(wordOutput);
        }
        // Must come last: status lookup is keyed by ID, which is only known after the fields above
        // are read.
        ReadStatus();
    }
    int m_timesPlayed = 0;

    public void CheckAlwaysDownload()
    {
        // Acts only when alwaysDownload is set and the combined batch is missing or outdated; it
        // logs a download event before starting DownloadAll.
        if (_alwaysDownload && !GetBatchAll().IsDownloadedAndUpdated())
        {
            Events.Home.SendActivityDownload(ID, Type, _categoryManager.Name, _categoryManager._topicManager.ID, true, _partner);
            DownloadAll();
        }
    }

    /// <summary>
    /// Set by EnterActivity; source captures the analytics context's source parameter at entry.
    /// </summary>
    public bool Autoplayed;
    public string source;

    #region PLAY
    /// <summary>
    /// Constructs the playlist to play and starts it
    /// </summary>
    public void EnterActivity(bool autoplayed = false)
    {
        // The enter event is sent and the incremented play count persisted before the playlist
        // starts, so IsNew already reports false for this activity while it plays.
        source = Events.GetContextParam(Events.Context.Activity, Events.Parameter.Source);
        Events.Home.SendActivityEnter(ID, Type, _categoryManager.Name, _categoryManager._topicManager.ID, _partner, autoplayed);

        TimesPlayed++;

        Input.multiTouchEnabled = true;
        Autoplayed = autoplayed;
        ActivityPlaylistMgr.GetInstance().AddActivities(this);
        ActivityPlaylistMgr.GetInstance().StartPlaylist();
        // Kids mode keeps the app screen as Home while the activity plays; otherwise the screen
        // switches to Activity.
        if (AppController.GetInstance().IsKidsMode())
            AppController.GetInstance().appScreen = AppScreen.Home;
        else
            AppController.GetInstance().appScreen = AppScreen.Activity;

        MinigameTestMgr.GetInstance().DownloadAssets(this); //test timings
        AppController.GetInstance().SetLastActivity(this);
    }

    //Given a specific type of activity, contains the scene name to play the activity or the logic to play it.
    public abstract void PlayActivity();
    #endregion

    public string GetTopicName()
    {
        return _categoryManager._topicManager.Name;
    }

    public TopicMgr GetTopicMgr()
    {
        return _categoryManager._topicManager;
    }

    public bool IsNew()
    {
        // New only when never played and either activated within NEW_DAYS_OLD days or flagged NEW.
        // E.g. unplayed and activated 10 days ago with the default 21 is new, but a single play
        // makes it not new regardless of age.
        return TimesPlayed == 0 && ((DateTime.Now - TimeActivating).TotalDays <= ActivityInterface.NEW_DAYS_OLD || timeStatus == TimeStatus.NEW);
    }

    /// <summary>
    /// Disposes only the content batch; the UI and combined batches are left as they are.
    /// </summary>
    public virtual void Dispose()
    {
        GetBatch().Dispose();
    }

    /// <summary>
    /// The default playlist is just this activity; ActivityPlaylist overrides it to expand into its
    /// entries.
    /// </summary>
    public virtual List<ActivityInterface> BuildPlayList()
    {
        return new List<ActivityInterface>{this};
    }

    #region status read and save
    /// <summary>
    /// Setting either property writes the whole status store back to PlayerPrefs immediately.
    /// </summary>
    public bool GiftGiven
    {
        get { return m_giftGiven; }
        set { m_giftGiven = value; SaveStatusParam(KEY_GIFT_GIVEN, value); }
    }

    public int TimesPlayed
    {
        get { return m_timesPlayed; }
        set { m_timesPlayed = value; SaveStatusParam(KEY_TIMES_PLAYED, value); }
    }

    //Takes status from local save
    void ReadStatus()
    {
        m_giftGiven = this.LoadStatusParam<bool>(KEY_GIFT_GIVEN, false);
        m_timesPlayed = this.LoadStatusParam<int>(KEY_TIMES_PLAYED, 0);
    }

    /// <summary>
    /// Returns defaultValue when the activity or key has no saved entry. Only bool, int, float and
    /// string are converted; any other T logs an error and also returns the default.
    /// </summary>
    T LoadStatusParam<T>(string key, T defaultValue)
    {
        T result = defaultValue;
        JSON jsonUserData = GetDataFromPlayerPrefs();
        if (jsonUserData.fields.ContainsKey(ID)) //If there is data for this activity, user it
        {
            JSON jsonActivity = (JSON)jsonUserData.fields[ID];

            if (jsonActivity.fields.ContainsKey(key))
            {
                if (typeof(T) == typeof(bool))
                    result = (T)(object)jsonActivity.ToBoolean(key);
                else if(typeof(T) == typeof(int))
                    result = (T)(object)jsonActivity.ToInt(key);
                else if (typeof(T) == typeof(float))
                    result = (T)(object)jsonActivity.ToFloat(key);
                else if (typeof(T) == typeof(string))
                    result = (T)(object)jsonActivity.ToString(key);
                else
                    DebugSystem.LogError("GetStatusParam wrong type", string.Format("Wrong type for param {0}", key));
            }
        }

        return result;
    }

    //Saves status to local save
    void SaveStatusParam(string key, object value)
    {
        // Creates the activity's entry on first save, sets or replaces the one key, then persists
        // the whole shared object, so each save rewrites every activity's status.
        JSON jsonUserData = GetDataFromPlayerPrefs();

        if (!jsonUserData.fields.ContainsKey(ID))
        {
            jsonUserData.fields.Add(ID, new JSON());
        }
        JSON jsonActivity = (JSON)jsonUserData.fields[ID];

        if (jsonActivity.fields.ContainsKey(key))
            jsonActivity.fields[key] = value;
        else
            jsonActivity.fields.Add(key, value);

        SetDataToPlayerPrefs(jsonUserData, true);
    }
    #endregion

    private bool m_giftGiven = false;

    #region Abstract factory of activities
    /// <summary>
    /// Matching ignores case, e.g. "Video" builds an ActivityVideoRaw; unknown types return null,
    /// so callers must check. "traceable" still yields a bundle activity, since ActivityTraceable
    /// derives from ActivityWithBundle.
    /// </summary>
    public static ActivityInterface Factory(string type, CategoryMgr category)
    {
        if (type.ToLower() == "game")
        {
            return new ActivityWithBundle(category);
        }
        else if (type.ToLower() == "traceable")
        {
            return new ActivityTraceable(category);
        }
        else if (type.ToLower() == "video")
        {
            return new ActivityVideoRaw(category);
        }
        else if (type.ToLower() == "youtube")
        {
            return new ActivityVideoYoutube(category);
        }
        else if (type.ToLower() == "audiobook")
        {
            return new ActivityAudiobook(category);
        }
        else if (type.ToLower() == "printable")
        {
            return new ActivityAdditionalMaterial(category);
        }
        else if (type.ToLower() == "playlist")
        {
            return new ActivityPlaylist(category);
        }

        return null;
    }

    /// <summary>
    /// Fill with the specific parameters for each type of activity.
    /// </summary>
    protected abstract void FillActivity(JSON js);
    #endregion

    #region DOWNLOAD
    public void DownloadCallback()
    {
        if (OnDownload != null)
            OnDownload();
    }

    #region Interface for batches
    /// <summary>
    /// Lazily built from CreateBatch and cached; download, status and progress queries all go
    /// through this one instance.
    /// </summary>
    public ResourcesMgr.BatchObject GetBatch()
    {
        if (batchDownload == null)
            batchDownload = CreateBatch();

        return batchDownload;
    }

    public virtual ResourcesMgr.BatchObject GetBatchUI()
    {
        if (batchDownloadUI == null)
            batchDownloadUI = CreateBatchUI();

        return batchDownloadUI;
    }

    /// <summary>
    /// Built from the UI and content batches, so it forces both of those to exist first.
    /// </summary>
    public ResourcesMgr.BatchObject GetBatchAll()
    {
        if (batchDownloadAll == null)
            batchDownloadAll = CreateBatchAll();

        return batchDownloadAll;
    }

    /// <summary>
    /// A null batch counts as fully downloaded, and GetProgress likewise reports 1 for it;
    /// allContent switches the check to the combined batch.
    /// </summary>
    public bool IsDownloaded(bool allContent = false)
    {
        bool result = true;
        ResourcesMgr.BatchObject batch = allContent ? GetBatchAll() : GetBatch();
        if (batch != null)
        {
            result = batch.IsDownloaded();
        }
        return result;
    }

    /// <summary>
    /// Downloadable only means CreateBatch produced a batch; an empty batch still counts.
    /// </summary>
    public bool IsDownloadable()
    {
        return GetBatch() != null;
    }

    public bool IsDownloading()
    {
        bool result = false;
        ResourcesMgr.BatchObject batch = GetBatch();
        if (batch != null)
        {
            result = batch.IsDownloading();
        }
        return result;
    }

    public bool CanDelete()
    {
        bool result = false;
        ResourcesMgr.BatchObject batch = GetBatch();
        if (batch != null)
        {
            result = batch.CanDelete();
        }
        return result;
    }

    public float GetProgress()
    {
        float result = 1;
        ResourcesMgr.BatchObject batch = GetBatch();
        if (batch != null)
        {
            result = batch.GetProgress();
        }
        return result;
    }

    /// <summary>
    /// Sets TO_DOWNLOAD before cancelling; overrides may replace that status afterwards.
    /// </summary>
    public virtual void CancelDownload()
    {
        downloadStatus = DownloadStatus.TO_DOWNLOAD;
        GetBatch().Cancel();
    }
    #endregion

    /// <summary>
    /// The UI batch holds only the icon image.
    /// </summary>
    protected virtual ResourcesMgr.BatchObject CreateBatchUI()
    {
        ResourcesMgr.BatchObject batch = ResourcesMgr.instance.CreateBatch();
        batch.AddURL(_iconURL, DownloaderMgr.TypeResource.IMAGE);
        return batch;
    }

    #endregion

    #region PLAYERPREFS

    /// <summary>
    /// Static cache shared by all activities: PlayerPrefs is parsed once on first access, and later
    /// reads and writes work on this in-memory object.
    /// </summary>
    private static bool JSONLoaded = false;
    private static JSON playerPrefJSON;
    JSON GetDataFromPlayerPrefs()
    {
        if (!JSONLoaded)
        {
            // The flag is raised before reading; an empty or absent stored string leaves an empty
            // JSON object.
            JSONLoaded = true;
            string prefJSON = PlayerPrefs.GetString(KEY_PLAYERPREFS);
            DebugSystem.Log("[ACTIVITIES_STATUS] read from playerprefs");
            playerPrefJSON = new JSON();
            if (!string.IsNullOrEmpty(prefJSON))
            {
                playerPrefJSON = new JSON();
                playerPrefJSON.serialized = prefJSON;
            }
        }
        return playerPrefJSON;
    }

    void SetDataToPlayerPrefs(JSON data, bool save)
    {
        // Replaces the shared cache with the given object; with save false, the change stays in
        // memory only.
        JSONLoaded = true;
        playerPrefJSON = data;
        if (save)
            PlayerPrefs.SetString(KEY_PLAYERPREFS, playerPrefJSON.serialized);
    }
    #endregion

    private ResourcesMgr.BatchObject CreateBatchAll()
    {
        ResourcesMgr.BatchObject batch = ResourcesMgr.instance.CreateBatch();
        batch.AddBatch(GetBatchUI());
        batch.AddBatch(GetBatch());
        return batch;
    }
}
