using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Parental gate popup: it asks a multiplication only a grown-up answers, typed on its number
/// buttons. The callback gets success only for the right answer; a wrong answer, the close
/// button or back give false. Parameters passed to Create are handed back unchanged.
/// </summary>
public class ParentalControl : MonoBehaviour
{
	public delegate void Callback(bool success, object[] parameters);

	public const string PREFAB_PATH = "UI/UI - Parental Control";
	private const string KEY_QUESTION = "parentalcontrol.question";

	/// <summary>
	/// QA switch (debug panel): the gate lets through without asking.
	/// </summary>
	public static bool TestMode = false;

	[Header("Components")]
	public Image top;
	public Text question;
	public Text answer;

	private Callback m_callback;
	private object[] m_parameters;
	private int m_expected;
	private string m_typed = string.Empty;
	private bool m_closed = false;

	public static ParentalControl Create(Callback callback, params object[] parameters)
	{
		if (TestMode)
		{
			if (callback != null)
				callback(true, parameters);
			return null;
		}

		UIMgr.GetInstance().CurrentPopup = UIPopupName.ParentalControl;
		GameObject element = ResourcesMgr.instance.LoadFromResources<GameObject>(PREFAB_PATH);
		element = Instantiate(element);
		ParentalControl script = element.GetComponent<ParentalControl>();
		script.m_callback = callback;
		script.m_parameters = parameters;
		script.NewQuestion();
		return script;
	}

	void Start()
	{
		SetDesign();
		AppController.AddBack(ON_CLICK_CLOSE);
	}

	void SetDesign()
	{
		JSON config = ConfigJSONReader.getFeature("parentalControl");
		Color color = Color.blue;
		if (top != null && config != null && ColorUtility.TryParseHtmlString(config.ToString("topColor", ""), out color))
			top.color = color;
	}

	private void NewQuestion()
	{
		int a = Random.Range(3, 10);
		int b = Random.Range(3, 10);
		m_expected = a * b;
		m_typed = string.Empty;

		string format = Localization.HasText(KEY_QUESTION) ? Localization.GetText(KEY_QUESTION) : "{0} x {1} = ?";
		if (question != null)
			question.text = string.Format(format, a, b);
		RefreshAnswer();
	}

	private void RefreshAnswer()
	{
		if (answer != null)
			answer.text = m_typed;
	}

	/// <summary>
	/// Number button (0-9). Once as many digits as the answer has are typed, they are checked.
	/// </summary>
	public void ON_CLICK_NUMBER(int digit)
	{
		if (m_closed || digit < 0 || digit > 9)
			return;

		m_typed += digit.ToString();
		RefreshAnswer();

		if (m_typed.Length >= m_expected.ToString().Length)
			Close(m_typed == m_expected.ToString());
	}

	public void ON_CLICK_DELETE()
	{
		if (m_closed || m_typed.Length == 0)
			return;

		m_typed = m_typed.Substring(0, m_typed.Length - 1);
		RefreshAnswer();
	}

	public void ON_CLICK_CLOSE()
	{
		Close(false);
	}

	/// <summary>
	/// The callback runs before the popup closes, so it may open another popup.
	/// </summary>
	private void Close(bool success)
	{
		if (m_closed)
			return;
		m_closed = true;

		if (m_callback != null)
			m_callback(success, m_parameters);

		UIMgr.GetInstance().ClosePopup();
		AppController.RemoveBack(ON_CLICK_CLOSE);
		Destroy(gameObject);
	}
}
