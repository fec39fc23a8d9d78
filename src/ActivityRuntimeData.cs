using System;
using System.Collections;

/// <summary>
/// Results and timings of the activity being played, read when its lesson_play event is built.
/// Create() starts a new record for each activity; a lesson_play event saved mid-lesson waits in
/// PlayerPrefs under TEMP_EVENT_KEY and is sent on the next start.
/// </summary>
public class ActivityRuntimeData
{
	public const string TEMP_EVENT_KEY = "TEMP_EVENT_KEY";

	public static ActivityRuntimeData instance;

	public bool completed;
	/// <summary>Objective name to string[2] {correct, incorrect}.</summary>
	public Hashtable objectives = new Hashtable();
	public string totalObjectives = "0";

	/// <summary>Seconds the activity took to load.</summary>
	public float loadTime;
	/// <summary>When the activity itself started (UTC).</summary>
	public DateTime activityStartTime;
	private DateTime m_loadStart;

	public static ActivityRuntimeData Create()
	{
		instance = new ActivityRuntimeData();
		return instance;
	}

	public void StartLoadTime()
	{
		m_loadStart = DateTime.UtcNow;
	}

	public void StopLoadTime()
	{
		if (m_loadStart != default(DateTime))
			loadTime = (float)(DateTime.UtcNow - m_loadStart).TotalSeconds;
	}

	public void StartActivityTime()
	{
		activityStartTime = DateTime.UtcNow;
	}
}
