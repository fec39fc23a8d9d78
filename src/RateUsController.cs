using Belsadex.Bravetor.Analytics;
using UnityEngine;

/// <summary>
/// "Rate us" (prefab "UI/UI - Rate Us"): the parent gives 1 to 5 stars. Four or five lead to the
/// thanks screen, whose button opens the store's page behind the parental gate; fewer lead to the
/// feedback screen, whose button opens the help centre's contact form behind the gate. With
/// reward, rating in the store also claims the rate-us reward (config rateUsReward.campaignId).
/// OnDestroy is raised when it closes.
/// </summary>
public class RateUsController : MonoBehaviour
{
	public delegate void OnDestroyDelegate();
	public static event OnDestroyDelegate OnDestroy;

	public const string PREFAB_PATH = "UI/UI - Rate Us";
	public const int MIN_STORE_RATING = 4;

	private static RateUsController s_instance;

	[Header("Screens")]
	public GameObject rateScreen;
	public GameObject feedbackScreen;
	public GameObject thanksScreen;

	private string m_source;
	private bool m_reward;
	private int m_rating;

	public static RateUsController Create(string source, bool reward)
	{
		if (s_instance == null)
		{
			s_instance = Instantiate(Resources.Load<GameObject>(PREFAB_PATH)).GetComponent<RateUsController>();
			s_instance.m_source = source;
			s_instance.m_reward = reward;
		}
		return s_instance;
	}

	/// <summary>Closes it, if open.</summary>
	public static void Destroy()
	{
		if (s_instance == null)
			return;

		AppController.RemoveBack(s_instance.OnClickClose);
		Destroy(s_instance.gameObject);
		s_instance = null;

		if (OnDestroy != null)
			OnDestroy();
	}

	void Start()
	{
		ShowScreen(rateScreen);
		Events.RateUs.SendRateUsEnter(m_source);
		AppController.AddBack(OnClickClose);
	}

	private void ShowScreen(GameObject screen)
	{
		rateScreen.SetActive(screen == rateScreen);
		feedbackScreen.SetActive(screen == feedbackScreen);
		thanksScreen.SetActive(screen == thanksScreen);
	}

	/// <summary>A star button (1 to 5).</summary>
	public void OnClickStar(int rating)
	{
		m_rating = Mathf.Clamp(rating, 1, 5);
		Events.RateUs.SendRateUsResult(m_rating.ToString(), m_source);

		if (m_rating >= MIN_STORE_RATING)
		{
			Events.RateUs.SendRateUsThanksEnter(m_source);
			ShowScreen(thanksScreen);
		}
		else
		{
			Events.RateUs.SendRateUsFeedbackEnter(m_source);
			ShowScreen(feedbackScreen);
		}
	}

	/// <summary>The thanks screen's button: the store's page, behind the gate.</summary>
	public void OnClickRateInStore()
	{
		string source = m_source;
		bool reward = m_reward;
		ParentalControl.Create((success, parameters) =>
		{
			Events.RateUs.SendRateUsThanksParentalControl(source, success);
			if (!success)
				return;

			Events.RateUs.SendRateUsThanksResult("store", source);
			Application.OpenURL(GetStoreURL());
			if (reward)
				ClaimReward();
			Destroy();
		});
	}

	/// <summary>The feedback screen's button: the help centre's contact form, behind the gate.</summary>
	public void OnClickFeedback()
	{
		string source = m_source;
		ParentalControl.Create((success, parameters) =>
		{
			Events.RateUs.SendRateUsFeedbackParentalControl(source, success);
			if (!success)
				return;

			Events.RateUs.SendRateUsFeedbackResult("contact", source);
			ZendeskWebViewController.Create().Show(ZendeskWebViewController.GetZendeskURL() + "/requests/new", null);
			Destroy();
		});
	}

	/// <summary>The close buttons and back.</summary>
	public void OnClickClose()
	{
		if (thanksScreen.activeSelf)
			Events.RateUs.SendRateUsThanksResult("close", m_source);
		else if (feedbackScreen.activeSelf)
			Events.RateUs.SendRateUsFeedbackResult("close", m_source);
		else
			Events.RateUs.SendRateUsResult("close", m_source);
		Destroy();
	}

	/// <summary>The app's page in the store it was bought from.</summary>
	public static string GetStoreURL()
	{
		switch (Config.platform)
		{
			case Config.Platform.Amazon:
				return "amzn://apps/android?p=" + Application.identifier;
			case Config.Platform.IOs:
				return "itms-apps://itunes.apple.com/app/" + Application.identifier;
			default:
				return "market://details?id=" + Application.identifier;
		}
	}

	/// <summary>Asks the server for the rate-us reward, then refreshes the user to show it.</summary>
	private static void ClaimReward()
	{
		string campaign = RateUsRewardController.data.ToString("campaignId", string.Empty);
		RalrezoAPI.getInstance().RateRewards(campaign, (success, txt, errors) =>
		{
			if (success)
				RalrezoAPI.getInstance().GetCurrentUser((s, t, e) => { });
		});
	}
}
