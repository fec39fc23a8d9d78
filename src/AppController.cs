using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Screen the app is on; the homes, activities, parents' area and onboarding set it.
/// </summary>
public enum AppScreen
{
	None,
	OnBoarding,
	Home,
	Activity,
	ForParents
}

/// <summary>
/// App-wide singleton that survives scene loads: the back-button stack (Escape runs the handler
/// added last), input blocking, the topics and activities read from the config, the current,
/// last and next activity, and the home scene of the chosen mode (kids or educators).
/// </summary>
public class AppController : MonoBehaviour
{
	public delegate void functionToExit();

	/// <summary>
	/// Raised when an activity exits: (completed, seconds played, exited from full screen).
	/// ActivityPlaylistMgr moves its playlist on from it.
	/// </summary>
	public static event Action<bool, double, bool> OnExitActivity;

	public const string KIDS_HOME_SCENE = "KidsMode";
	public const string EDUCATORS_HOME_SCENE = "Home";
	public const string EDUCATORS_HOME_SCENE_EXPERIMENT = "HomeExperiment";
	public const string EXPERIMENT_SCROLL_AT_RIGHT = "ScrollAtRight";

	/// <summary>
	/// PlayerPrefs key of the home mode: MODE_KIDS (the default) or MODE_EDUCATORS.
	/// </summary>
	public const string KEY_HOME_MODE = "HOME_MODE";
	public const string MODE_KIDS = "kids";
	public const string MODE_EDUCATORS = "educators";

	private const string KEY_LAST_ACTIVITY = "LAST_ACTIVITY";
	private const string KEY_LAST_TOPIC = "LAST_TOPIC";

	private static AppController m_instance;
	private static readonly List<functionToExit> m_backStack = new List<functionToExit>();
	private static bool m_inputBlocked = false;

	public List<TopicMgr> _topics = new List<TopicMgr>();
	private List<ActivityInterface> m_activities = new List<ActivityInterface>();
	private Dictionary<string, ActivityInterface> m_activitiesById = new Dictionary<string, ActivityInterface>();
	private List<ActivityInterface> m_availableActivities = new List<ActivityInterface>();

	private ActivityInterface m_lastActivity;
	private float m_activityStartTime;

	private AppScreen m_appScreen = AppScreen.None;
	/// <summary>
	/// The screen before the current one; None until the app screen first changes.
	/// </summary>
	public AppScreen lastAppScreen = AppScreen.None;

	public AppScreen appScreen
	{
		get { return m_appScreen; }
		set
		{
			if (value != m_appScreen)
			{
				lastAppScreen = m_appScreen;
				m_appScreen = value;
			}
		}
	}

	public static AppController GetInstance()
	{
		if (m_instance == null)
		{
			m_instance = FindObjectOfType<AppController>();
			if (m_instance == null)
			{
				GameObject go = new GameObject("AppController");
				m_instance = go.AddComponent<AppController>();
			}
		}
		return m_instance;
	}

	private void Awake()
	{
		if (m_instance != null && m_instance != this)
		{
			Destroy(gameObject);
			return;
		}
		m_instance = this;
		DontDestroyOnLoad(gameObject);
		Belsadex.Bravetor.Activities.Games.GameController.OnFinish += game => ExitGame(true);
	}

	private void OnDestroy()
	{
		if (m_instance == this)
			m_instance = null;
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && !m_inputBlocked)
		{
			GoBack();
		}
	}

	#region Paths

	public static string GetPersistentDataPath()
	{
		return Application.persistentDataPath;
	}

	#endregion

	#region Back button and input

	/// <summary>
	/// Pushes a back handler; the Escape key (or GoBack) runs the one added last.
	/// </summary>
	public static void AddBack(functionToExit function)
	{
		if (function == null)
			return;
		// The instance listens for the Escape key.
		GetInstance();
		m_backStack.Add(function);
	}

	/// <summary>
	/// Removes the handler added last that equals this one (same method on the same object).
	/// </summary>
	public static void RemoveBack(functionToExit function)
	{
		if (function == null)
			return;
		int index = m_backStack.LastIndexOf(function);
		if (index >= 0)
			m_backStack.RemoveAt(index);
	}

	/// <summary>
	/// Runs the top back handler; it stays on the stack until it removes itself.
	/// </summary>
	public static void GoBack()
	{
		if (m_backStack.Count == 0)
			return;
		functionToExit top = m_backStack[m_backStack.Count - 1];
		top();
	}

	public static void SetInputBlocked(bool blocked)
	{
		m_inputBlocked = blocked;
	}

	public static bool IsInputBlocked()
	{
		return m_inputBlocked;
	}

	#endregion

	#region Topics and activities

	/// <summary>
	/// Reads every activity of every topic into one list, in topic, category and activity order.
	/// </summary>
	public void _readAllActivities()
	{
		m_activities = new List<ActivityInterface>();
		m_activitiesById = new Dictionary<string, ActivityInterface>();
		if (_topics == null)
			return;

		for (int i = 0; i < _topics.Count; i++)
		{
			List<CategoryMgr> categories = _topics[i].Categories;
			for (int c = 0; c < categories.Count; c++)
			{
				List<ActivityInterface> activities = categories[c].Activities;
				for (int a = 0; a < activities.Count; a++)
				{
					ActivityInterface activity = activities[a];
					m_activities.Add(activity);
					if (activity.ID != null && !m_activitiesById.ContainsKey(activity.ID))
						m_activitiesById.Add(activity.ID, activity);
				}
			}
		}
		ReadAvailableActivities();
	}

	/// <summary>
	/// Refreshes the download status of every activity and keeps those that can be played now
	/// (downloaded, or streamable).
	/// </summary>
	public void ReadAvailableActivities()
	{
		m_availableActivities = new List<ActivityInterface>();
		for (int i = 0; i < m_activities.Count; i++)
		{
			ActivityInterface activity = m_activities[i];
			if (activity.GetBatch() != null)
				activity.UpdateDownloadStatus();
			if (activity.downloadStatus == ActivityInterface.DownloadStatus.READY || activity.downloadStatus == ActivityInterface.DownloadStatus.READY_FOR_STREAMING)
				m_availableActivities.Add(activity);
		}
	}

	/// <summary>
	/// All activities in order, filtered: without the hidden ones, without (or with) the coming
	/// soon ones, without the not enabled ones.
	/// </summary>
	public List<ActivityInterface> GetActivities(bool skipHidden, bool withComingSoon, bool skipNotEnabled)
	{
		List<ActivityInterface> result = new List<ActivityInterface>();
		for (int i = 0; i < m_activities.Count; i++)
		{
			ActivityInterface activity = m_activities[i];
			if (skipHidden && activity.Hidden)
				continue;
			if (!withComingSoon && activity.LockType == ActivityInterface.LockedType.COMING_SOON)
				continue;
			if (skipNotEnabled && activity.LockType == ActivityInterface.LockedType.NOT_ENABLED)
				continue;
			result.Add(activity);
		}
		return result;
	}

	/// <summary>
	/// Null for an unknown ID.
	/// </summary>
	public ActivityInterface GetActivity(string id)
	{
		ActivityInterface activity;
		if (id != null && m_activitiesById.TryGetValue(id, out activity))
			return activity;
		return null;
	}

	/// <summary>
	/// Null for an unknown ID.
	/// </summary>
	public TopicMgr GetTopic(string id)
	{
		if (_topics == null)
			return null;
		return _topics.Find(topic => topic.ID == id);
	}

	/// <summary>
	/// The shown activities that are new and not yet given in the gift popup.
	/// </summary>
	public List<ActivityInterface> GetNewActivities()
	{
		List<ActivityInterface> activities = GetActivities(true, false, true);
		return activities.FindAll(activity => activity.IsNew() && !activity.GiftGiven);
	}

	/// <summary>
	/// The activity that follows this one: from the history when the kids home shows it,
	/// otherwise the next shown activity in order. Null at the end.
	/// </summary>
	public ActivityInterface GetNextActivity(ActivityInterface activity)
	{
		if (activity == null)
			return null;

		KidsModeController kids = UIMgr.GetInstance().GetController<KidsModeController>();
		if (kids != null && kids.IsOnHistory())
			return ActivityHistoryMgr.GetInstance().GetNextActivity(activity);

		List<ActivityInterface> activities = GetActivities(true, false, true);
		int index = activities.FindIndex(item => item.ID == activity.ID);
		if (index >= 0 && index + 1 < activities.Count)
			return activities[index + 1];
		return null;
	}

	/// <summary>
	/// The playlist entry being played; null when none plays.
	/// </summary>
	public ActivityInterface CurrentActivity
	{
		get { return ActivityPlaylistMgr.GetInstance().CurrentActivity; }
	}

	public ActivityInterface GetLastActivity()
	{
		if (m_lastActivity == null && PlayerPrefs.HasKey(KEY_LAST_ACTIVITY))
			m_lastActivity = GetActivity(PlayerPrefs.GetString(KEY_LAST_ACTIVITY));
		return m_lastActivity;
	}

	public void SetLastActivity(ActivityInterface activity)
	{
		m_lastActivity = activity;
		m_activityStartTime = Time.time;
		if (activity != null)
			PlayerPrefs.SetString(KEY_LAST_ACTIVITY, activity.ID);
		else
			PlayerPrefs.DeleteKey(KEY_LAST_ACTIVITY);
	}

	public TopicMgr GetLastTopic()
	{
		if (!PlayerPrefs.HasKey(KEY_LAST_TOPIC))
			return null;
		return GetTopic(PlayerPrefs.GetString(KEY_LAST_TOPIC));
	}

	public void SaveLastTopic(string topicId)
	{
		PlayerPrefs.SetString(KEY_LAST_TOPIC, topicId);
	}

	#endregion

	#region Home

	public bool IsKidsMode()
	{
		return PlayerPrefs.GetString(KEY_HOME_MODE, MODE_KIDS) != MODE_EDUCATORS;
	}

	/// <summary>
	/// Kids home, or the educators' home ("HomeExperiment" for users in ScrollAtRight).
	/// </summary>
	public string GetHomeSceneName()
	{
		if (IsKidsMode())
			return KIDS_HOME_SCENE;
		if (ExperimentMgr.GetInstance().inExperiment(EXPERIMENT_SCROLL_AT_RIGHT))
			return EDUCATORS_HOME_SCENE_EXPERIMENT;
		return EDUCATORS_HOME_SCENE;
	}

	/// <summary>
	/// Loads the home scene of the current mode. A home that is still alive shows itself again
	/// from the reloaded scene (IHome.Awake).
	/// </summary>
	public void LoadHomeScene()
	{
		appScreen = AppScreen.Home;
		SceneManager.LoadScene(GetHomeSceneName());
	}

	/// <summary>
	/// Swaps kids and educators mode, saves the choice, and replaces the home.
	/// </summary>
	public void SwitchHomeMode()
	{
		PlayerPrefs.SetString(KEY_HOME_MODE, IsKidsMode() ? MODE_EDUCATORS : MODE_KIDS);
		PlayerPrefs.Save();

		IHome home = UIMgr.GetInstance().GetController<IHome>();
		if (home != null)
			home.Destroy();

		LoadHomeScene();
	}

	public void HideHomeMode()
	{
		IHome home = UIMgr.GetInstance().GetController<IHome>();
		if (home != null)
			home.Hide();
	}

	#endregion

	#region Activities

	/// <summary>
	/// Leaves the activity being played. The playlist (OnExitActivity) plays the next entry or
	/// goes home; with no listener it goes home at once.
	/// </summary>
	public void ExitGame(bool fullScreen)
	{
		SetInputBlocked(false);
		Screen.sleepTimeout = SleepTimeout.SystemSetting;

		bool completed = ActivityRuntimeData.instance != null && ActivityRuntimeData.instance.completed;
		double timePlayed = Mathf.Max(0f, Time.time - m_activityStartTime);
		m_activityStartTime = Time.time;

		// lesson_play: how the activity went, from what GameManager.Exit (or the video or tracing screen) left in ActivityRuntimeData.
		// Only a started playlist (it listens to OnExitActivity) plays an activity; asking it otherwise would start one.
		ActivityInterface activity = OnExitActivity != null ? CurrentActivity : null;
		if (activity != null && ActivityRuntimeData.instance != null)
		{
			Child child = RalrezoManager.User().getCurrentChild();
			ActivityRuntimeData data = ActivityRuntimeData.instance;
			Belsadex.Bravetor.Analytics.Events.SendLessonPlay(timePlayed.ToString(), child == null ? "-1" : child.GetLevelForTopic(activity.GetTopicName()).ToString(), completed.ToString(), data.totalObjectives, data.loadTime.ToString(), activity.ID, (SceneManager.GetActiveScene().name != "LoadingScreen").ToString(), data.objectives);
		}

		if (OnExitActivity != null)
			OnExitActivity(completed, timePlayed, fullScreen);
		else
			LoadHomeScene();
	}

	#endregion
}
