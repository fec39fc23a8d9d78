/*
 * Plays a queue of activities built from one playlist activity, one after another, and returns to
 * the home scene when the queue ends or is stopped. AddActivities resets the state and fills the
 * queue from BuildPlayList. StartPlaylist then plays the first entry. Every later step comes
 * through NextActivity, which Start subscribes to AppController.OnExitActivity. On each exit, the
 * finished activity is disposed if it is downloaded and its play time is added to the total. The
 * skip status then decides whether the next queued entry plays or the playlist exits. The previous
 * activity's bundles are unloaded before the next entry plays or on exit.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivityPlaylistMgr : ILogicMgr
{
    private enum ActivitySkipStatus
    {
        FIRST,
        SKIPPED,
        STOPPED
    }

    public event System.Action<ActivityInterface, bool, bool> OnExit;

    public static ActivityPlaylistMgr GetInstance()
    {
        return AppMgr.GetInstance().GetActivityPlaylistMgr();
    }

    private List <ActivityInterface> _activities;
    private ActivityInterface _currentActivity;
    private ActivityInterface _lastActivity;
    private ActivityInterface _nextActivity;
    private ActivityInterface _playlistActivity;
    /// <summary>
    /// StartPlaylist sets this to FIRST. It changes only through SkipActivity, StopActivity or the
    /// kids-mode chaining, so an activity that finishes normally keeps FIRST and the queue
    /// continues.
    /// </summary>
    private ActivityPlaylistMgr.ActivitySkipStatus _currentActivitySkipStatus;

    /// <summary>
    /// Sum of timePlayed over the whole playlist. It is reported to BasicModeMgr once, when the
    /// playlist ends.
    /// </summary>
    double m_timeAccumulated;

    private int m_totalActivities;

	private bool 	m_lastActivityCompleted;
    private bool    m_lastActivityFullScreen;
    public float LastVideoTotalDuration { get; set; }
    public float LastVideoDuration { get; set; }

    public ActivityInterface CurrentActivity { get { return _currentActivity; } }

    public override void Start()
    {
        // Subscribed here, so NextActivity runs after every activity that exits, including
        // activities outside a playlist.
        AppController.OnExitActivity += NextActivity;
        AppController.GetInstance().ReadAvailableActivities();
        _activities = new List<ActivityInterface>();
    }

    public void StartPlaylist()
    {
        CheckControls();
        _currentActivitySkipStatus = ActivitySkipStatus.FIRST;
        m_timeAccumulated          = 0;
        // Called with its default arguments (completed, no time played, full screen), so the first
        // queued activity plays with no previous one.
        NextActivity();
    }

    public void SkipActivity()
    {
        // Only records the status here. NextActivity reads it when the exit notification arrives.
        _currentActivitySkipStatus = ActivitySkipStatus.SKIPPED;
        AppController.GoBack();
    }

    public void StopActivity()
    {
        _currentActivitySkipStatus = ActivitySkipStatus.STOPPED;
        AppController.GoBack();
    }

    public void AddActivities(ActivityInterface activity)
    {
        ResetPlaylist();
        _playlistActivity = activity;
        // Fetched before the queue is filled. Only the kids-mode path uses it, to chain into
        // another playlist.
        _nextActivity = AppController.GetInstance().GetNextActivity(activity);
        var activities    = activity.BuildPlayList();
        _activities.AddRange(activities);
        m_totalActivities = activities.Count;
    }

    public bool IsSingle()
    {
        return m_totalActivities == 1;
    }

    public int GetTotal()
    {
        return m_totalActivities;
    }

    void NextActivity(bool completed = true, double timePlayed = 0, bool lastActivityFullScreen = true)
    {
        _lastActivity = _currentActivity;

        m_timeAccumulated += timePlayed;

        m_lastActivityCompleted = completed;

        m_lastActivityFullScreen = lastActivityFullScreen;

        // _lastActivity is still kept after disposal, because PlayActivity and ExitPlaylist unload
        // its bundles.
        if (_lastActivity != null && _lastActivity.IsDownloaded(false))
            _lastActivity.Dispose();

        Resources.UnloadUnusedAssets();

		AppController.GetInstance().ReadAvailableActivities();

        NextActivityEducatorsMode(_currentActivitySkipStatus, completed, lastActivityFullScreen);
    }

    void NextActivityEducatorsMode(ActivitySkipStatus skipStatus, bool completed, bool lastActivityFullScreen)
    {
        // The playlist continues while the status is FIRST or SKIPPED and entries remain. STOPPED
        // or an empty queue records the accumulated time and exits.
        bool play = ((skipStatus == ActivitySkipStatus.SKIPPED || skipStatus == ActivitySkipStatus.FIRST) && _activities.Count != 0);

        if (play)
            PlayActivity();
        else
        {
            BasicModeMgr.GetInstance().AddActivityPlayed((float)m_timeAccumulated);
            ExitPlaylist();
        }
    }

    void NextActivityKidsMode(ActivitySkipStatus skipStatus, bool completed, bool lastActivityFullScreen)
    {
        bool play = skipStatus == ActivitySkipStatus.SKIPPED || (skipStatus == ActivitySkipStatus.FIRST && completed);

        // An empty queue means this playlist is finished, so it either chains into _nextActivity
        // or exits.
        var skipRelatedActivity = _activities.Count == 0;

        if (skipRelatedActivity)
        {
            BasicModeMgr.GetInstance().AddActivityPlayed((float)m_timeAccumulated);
        }

        bool isSubscribed             = RalrezoManager.GetInstance().user.Subscribed;
        bool possibleToPlayActivities = isSubscribed || (!isSubscribed && BasicModeMgr.GetInstance().CanPlayActivity());
        // Chaining stops when the next activity is an ActivityVideoRaw or when the last activity
        // was not full screen.
        bool stopContinueActivities   = _nextActivity is ActivityVideoRaw || !lastActivityFullScreen;
        if (play && possibleToPlayActivities)
        {
            if (skipRelatedActivity)
            {
                m_timeAccumulated = 0.0f;

                if (stopContinueActivities || _nextActivity == null)
                {
                    if (_nextActivity == null)
                        m_lastActivityFullScreen = false;

                    ExitPlaylist();
                    return;
                }

                _currentActivitySkipStatus = ActivitySkipStatus.FIRST;
                ActivityHistoryMgr.GetInstance().Add(_nextActivity);

                AddActivities(_nextActivity);
                CheckControls();
            }

            PlayActivity();
        }
        else
        {
            ExitPlaylist();
        }
    }

    private void PlayActivity()
    {
        UnloadLastActivityWithBundles();

        // Requires a non-empty queue and a set _playlistActivity. The head is played and then
        // removed.
        _currentActivity = _activities[0];
        _currentActivity.Autoplayed = _playlistActivity.Autoplayed;
        _currentActivity.PlayActivity();

        // Counted before RemoveAt, so the skip button shows only if another entry follows the
        // current one. With 2 queued it shows, and with 1 it is hidden.
        UIMgr.GetInstance().GetController<IHome>().SetSkipButtonActive(_activities.Count > 1);

        _activities.RemoveAt(0);
    }

    private void ExitPlaylist()
    {
        UnloadLastActivityWithBundles();

        _currentActivity = null;

        if(OnExit != null)
        {
            // Reports the original playlist activity, not the last queued entry.
            OnExit(_playlistActivity, m_lastActivityCompleted, m_lastActivityFullScreen);
        }

        AppController.GetInstance().LoadHomeScene();
    }

    void ResetPlaylist()
    {
        UnloadLastActivityWithBundles();
        _activities.Clear();
        _lastActivity = null;
        _playlistActivity = null;
        m_totalActivities = 0;
		m_lastActivityCompleted = false;
    }

    void CheckControls()
    {
        if (_activities.Count > 1)
        {
            UIMgr.GetInstance().GetController<IHome>().ShowControls();

        }
        else
        {
            UIMgr.GetInstance().GetController<IHome>().HideControls();
        }
    }

    private void UnloadLastActivityWithBundles()
    {
        if(_lastActivity != null && _lastActivity is ActivityWithBundle)
        {
            ActivityWithBundle activity = (ActivityWithBundle)_lastActivity;
            ResourcesMgr.instance.UnloadBundles(activity.Bundles);
        }
    }
}
