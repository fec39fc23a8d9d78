using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The progress reports of the parents' area (prefab "UI/UI - Reports"): the current child's
/// weekly and daily reports from the server (GET reports/{child}/weekly and /daily), shown as
/// minutes played. OnClose is raised when it closes.
/// </summary>
public class ReportsController : MonoBehaviour
{
	public delegate void OnCloseDelegate();
	public static event OnCloseDelegate OnClose;

	public const string PREFAB_PATH = "UI/UI - Reports";

	private static ReportsController s_instance;

	[Header("Components")]
	public Text childName;
	public Text weeklyTime;
	public Text dailyTime;
	public GameObject loading;
	public GameObject error;

	/// <summary>The server's answers ({days:[{date, time_played (seconds), activities}]}); null until loaded.</summary>
	public JSON weeklyReport;
	public JSON dailyReport;

	public static void Open()
	{
		if (s_instance != null)
			return;
		s_instance = Instantiate(Resources.Load<GameObject>(PREFAB_PATH)).GetComponent<ReportsController>();
	}

	void Start()
	{
		AppController.AddBack(Close);
		Load();
	}

	void OnDestroy()
	{
		if (s_instance == this)
			s_instance = null;
	}

	private void Load()
	{
		Child child = RalrezoManager.GetInstance().user.getCurrentChild();
		SetState(true, child == null);
		if (child == null)
			return;

		childName.text = child.name;
		RalrezoAPI.getInstance().GetWeeklyReportData(child.id, (success, txt, errors) =>
		{
			if (this == null)
				return;
			if (!success)
			{
				SetState(false, true);
				return;
			}
			weeklyReport = Parse(txt);
			weeklyTime.text = GetMinutesPlayed(weeklyReport).ToString();

			RalrezoAPI.getInstance().GetDailyReportData(child.id, (dailySuccess, dailyTxt, dailyErrors) =>
			{
				if (this == null)
					return;
				if (dailySuccess)
				{
					dailyReport = Parse(dailyTxt);
					dailyTime.text = GetMinutesPlayed(dailyReport).ToString();
				}
				SetState(false, !dailySuccess);
			});
		});
	}

	private static JSON Parse(string txt)
	{
		JSON json = new JSON();
		json.serialized = txt;
		return json;
	}

	/// <summary>The whole minutes played over the report's days.</summary>
	public static int GetMinutesPlayed(JSON report)
	{
		int seconds = 0;
		foreach (JSON day in report.ToArray<JSON>("days"))
		{
			seconds += day.ToInt("time_played", 0);
		}
		return seconds / 60;
	}

	private void SetState(bool isLoading, bool isError)
	{
		loading.SetActive(isLoading);
		error.SetActive(isError);
	}

	/// <summary>The close button and back.</summary>
	public void Close()
	{
		AppController.RemoveBack(Close);
		Destroy(gameObject);
		s_instance = null;

		if (OnClose != null)
			OnClose();
	}
}
