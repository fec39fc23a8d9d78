/*
 * Keeps a list of activities the user has opened, newest first, and saves it to PlayerPrefs as a
 * JSON array of activity IDs. Start must run first. It creates the list, reads the size cap from
 * the "history" feature config, and then restores the saved IDs through AppController, so the cap
 * already applies during the restore. Add moves an activity to the front or inserts it there,
 * evicts the oldest entry when the list is full, saves, and raises OnAdd. Moves and evictions go
 * through Remove and raise OnRemove. Other code reads a copy of the list, asks for the next newer
 * entry, or checks whether the history screen has enough entries to show.
 */
using System.Collections.Generic;
using UnityEngine;

using static Belsadex.Bravetor.Analytics.Events;

public class ActivityHistoryMgr : ILogicMgr
{
	public static readonly string HISTORY_PLAYERPREF_KEY = "HISTORY-LIST";
	private const string HISTORY_JSON_KEY = "history";

    private const string FEATURE_HISTORY = "history";
    private const string FEATURE_KEY_MAX_ITEMS = "maxItems";
    private const string FEATURE_KEY_MIN_ITEMS_TO_ENTER = "minItemsToEnter";

    /// <summary>
    /// This field is static, so a value read by FetchConfig replaces the default of 20 for the
    /// whole process.
    /// </summary>
    private static int m_MAX_ITEMS = 20;
    public static int MAX_ITEMS { get { return m_MAX_ITEMS; } }

    private static int m_MIN_ITEMS_TO_ENTER = 4;
    public static int MIN_ITEMS_TO_ENTER { get { return m_MIN_ITEMS_TO_ENTER; } }

    /// <summary>
    /// Index 0 holds the most recently added activity and the last index holds the oldest.
    /// </summary>
    private List<ActivityInterface> m_items;

    //#################################
    //#### CALLBACKS ####
    //#################################

    public event System.Action<ActivityInterface> OnAdd;
    public event System.Action<ActivityInterface> OnRemove;

    public static ActivityHistoryMgr GetInstance()
    {
        return AppMgr.GetInstance().GetActivityHistoryMgr();
    }

    public override void Start()
    {
        m_items = new List<ActivityInterface>();
        FetchConfig();
        LoadFromPlayerPrefs();
    }

    public bool Add(ActivityInterface activity)
    {
        bool result = false;
        if (ShouldAdd(activity))
        {
            // An activity already in the list is taken out first so it moves to the front instead
            // of appearing twice. Because of this, OnRemove fires before OnAdd.
            if(m_items.Contains(activity))
            {
                Remove(activity);
            }

            // Evicts the oldest entry so the count never exceeds MAX_ITEMS. For example, with 20
            // items and a cap of 20, item 19 is dropped and the new activity becomes item 0.
            if(m_items.Count >= MAX_ITEMS)
            {
                Remove(m_items[m_items.Count - 1]);
            }

            DebugSystem.Log(string.Format("[ActivityHistoryMgr] {0} added", activity.ID));
            m_items.Insert(0, activity);
            result = true;

            SaveToPlayerPrefs();

            if(OnAdd != null)
            {
                OnAdd(activity);
            }
        }
        return result;
    }

    public bool Remove(ActivityInterface activity)
    {
        bool result = m_items.Contains(activity);
        if(result)
        {
            m_items.Remove(activity);
            if(OnRemove != null)
            {
                OnRemove(activity);
            }
        }
        return result;
    }

    public List<ActivityInterface> GetItems()
    {
        // Returns a copy, so callers cannot change the stored order.
        return new List<ActivityInterface>(m_items);
    }

    public int GetCount()
    {
        return m_items.Count;
    }

    public ActivityInterface GetNextActivity(ActivityInterface activity)
    {
        ActivityInterface next_activity = null;
        // Entries are matched by ID, not by reference. The result is the entry just before the
        // match, which is the next newer one. With [C, B, A] and B given, C is returned. For C
        // itself, or an ID that is not in the list, the result is null.
        int index = m_items.FindIndex(item => item.ID == activity.ID);
        if (index != -1 && index > 0)
            next_activity = m_items[index - 1];

        return next_activity;
    }

    public bool ShouldShowHistory()
    {
        return m_items.Count >= MIN_ITEMS_TO_ENTER;
    }

    //#################################
    //#### PRIVATE METHODS ####
    //#################################

    #region JSON parse
    private void LoadFromPlayerPrefs()
    {
        string serializedHistory = PlayerPrefs.GetString(HISTORY_PLAYERPREF_KEY, "{}");
        JSON json = new JSON();
        json.serialized = serializedHistory;
        ParseJSON(json);
    }
    private void SaveToPlayerPrefs()
    {
        string serializedHistory = ToJSON();
        PlayerPrefs.SetString(HISTORY_PLAYERPREF_KEY, serializedHistory);
    }

    private void ParseJSON(JSON json)
    {
        m_items.Clear();
        AppController instance = AppController.GetInstance();
        ActivityInterface activity = null;
        string[] history = json.ToArray<string>(HISTORY_JSON_KEY);
        // The cap is applied to the saved IDs before filtering, so unknown or incompatible IDs
        // still use up slots.
        int numItems = Mathf.Min(history.Length, ActivityHistoryMgr.MAX_ITEMS);
        for (int i = 0; i < numItems; i++)
        {
            activity = instance.GetActivity(history[i]);
            if (activity != null && IsActivityCompatible(activity))
                m_items.Add(activity);
        }
    }

    private string ToJSON()
    {
        JSON json = new JSON();
        List<string> activityIds = new List<string>();

        for (int i = 0; i < m_items.Count; i++)
        {
            activityIds.Add(m_items[i].ID);
        }

        json[HISTORY_JSON_KEY] = activityIds;
        return json.serialized;
    }
    #endregion

    private void FetchConfig()
    {
        JSON json = ConfigJSONReader.getFeature(ActivityHistoryMgr.FEATURE_HISTORY);

        if (json != null && json.fields.ContainsKey(FEATURE_KEY_MAX_ITEMS))
        {
            m_MAX_ITEMS = json.ToInt(FEATURE_KEY_MAX_ITEMS);
        }
    }

    private bool ShouldAdd(ActivityInterface activity)
    {
        bool result = true;

        // Nothing is recorded while the kids-mode controller reports that it is on the history
        // screen.
        KidsModeController kidsController = UIMgr.GetInstance().GetController<KidsModeController>();
        if (kidsController != null)
        {
            result = result && !kidsController.IsOnHistory();
        }

        //avoid non compatible activities
        result = result && IsActivityCompatible(activity);

        return result;
    }

    private bool IsActivityCompatible(ActivityInterface activity)
    {
        return activity.LockType != ActivityInterface.LockedType.COMING_SOON &&
               activity.LockType != ActivityInterface.LockedType.NOT_ENABLED &&
               !activity.Hidden;
    }
}
