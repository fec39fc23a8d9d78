/*
 * Covers the parents' area reached from the educators' home. OpenArea launches a returning user,
 * can first edit that user on the server and run steps on the home, then opens the area and solves
 * its multiplication gate. s_events marks how many server events existed just before the area
 * opens, and Sent only looks at later events, so checks ignore startup traffic. Tests tap the
 * area's actions and check which subscreen is open, which URLs the engine was asked to open and
 * which requests reached the server. Subscribe makes a user a paying customer so premium features
 * replace the teasers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using MSC = Belsadex.Bravetor.UI.ManageSubscription.ManageSubscriptionController;
using Sub = ForParentsController.SubScreen;

public class ParentsTests
{
	/// <summary>
	/// Start index into Host.Server.Events for Sent; OpenArea and PushPromptRules reset it right
	/// before the actions whose events are checked.
	/// </summary>
	static int s_events;

	/// <summary>A returning user on the educators' home (the saved home mode), then (after atHome) the home's parents' button and its gate.</summary>
	static ForParentsController OpenArea(Action<ServerUser> onServer = null, Action atHome = null)
	{
		// The first scene isn't loaded yet, so the home mode pref and the server edits below apply
		// before startup.
		ServerUser user = TestApp.StartReturningUser(null, false);
		// Saved so the launch reads educators mode as the stored home.
		PlayerPrefs.SetString(AppController.KEY_HOME_MODE, AppController.MODE_EDUCATORS);
		PlayerPrefs.Save();
		// The server's user list is locked while the callback changes the user.
		if (onServer != null) lock (Host.Server.Users) onServer(user);
		SceneManager.LoadScene(Host.FirstScene);
		Assert.True(TestApp.RunUntilScene("Home"));
		// Waits until the educators controller exists and has a current topic, that is, until the
		// home is built.
		Assert.True(Engine.RunUntil(() => Home != null && Home.GetCurrentTopicItem() != null, 600));
		Frames(30);
		if (atHome != null) atHome();
		// Taken after atHome so events from activities played there aren't counted.
		lock (Host.Server.Events) s_events = Host.Server.Events.Count;
		Home.OpenForParents(true);
		ParentalControl gate = One<ParentalControl>();
		// Every number in the question is taken; the first two are multiplied and the product
		// entered digit by digit, for example 7 and 8 give 56, tapped as 5 then 6.
		int[] n = Regex.Matches(gate.question.text, @"\d+").Select(m => int.Parse(m.Value)).ToArray();
		foreach (char d in (n[0] * n[1]).ToString()) gate.ON_CLICK_NUMBER(d - '0');
		return Area();
	}

	static EducatorsModeController Home { get { return UIMgr.GetInstance().GetController<EducatorsModeController>(); } }
	static ReferralController Referral { get { return UIMgr.GetInstance().GetController<ReferralController>(); } }

	/// <summary>
	/// Waits up to 100 frames for the area's controller to be registered, then a few frames for it
	/// to settle. Used after the gate and after deep links.
	/// </summary>
	static ForParentsController Area()
	{
		Assert.True(Engine.RunUntil(() => UIMgr.GetInstance().GetController<ForParentsController>() != null, 100));
		Frames();
		return UIMgr.GetInstance().GetController<ForParentsController>();
	}

	/// <summary>
	/// Matches by substring on the serialized event, for example "name":"parents_enter". text
	/// defaults to empty, which every event contains, so only the name counts unless a text is
	/// given.
	/// </summary>
	static bool Sent(string name, string text = "") { return Engine.RunUntil(() => { lock (Host.Server.Events) return Host.Server.Events.Skip(s_events).Any(e => e.Contains("\"name\":\"" + name + "\"") && e.Contains(text)); }, 300); }
	static T One<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
	static void Frames(int n = 5) { Engine.RunFrames(n); }
	/// <summary>
	/// An expiry thirty days ahead keeps the subscription valid for the whole test.
	/// </summary>
	static void Subscribe(ServerUser u) { u.Customer = true; u.SubscriptionPlatform = "google"; u.SubscriptionExpiration = DateTime.UtcNow.AddDays(30); }
	static string Id { get { return RalrezoManager.GetInstance().user.id; } }

	[Fact]
	public void OpenAndCloseArea()
	{
		ForParentsController fp = OpenArea();
		Assert.Equal(AppScreen.ForParents, AppController.GetInstance().appScreen);
		// While the area is open the home canvas is disabled; exit enables it again and removes
		// the area's controller.
		Assert.False(Home.components.homeCanvas.enabled);
		Assert.True(Sent("parents_enter"));
		fp.actions.OnClickExit();
		Frames();
		Assert.Equal(AppScreen.Home, AppController.GetInstance().appScreen);
		Assert.True(Home.components.homeCanvas.enabled);
		Assert.Null(UIMgr.GetInstance().GetController<ForParentsController>());
		Assert.True(Sent("parents_exit"));
	}

	[Fact]
	public void NonSubscriberGetsTeasers()
	{
		ForParentsController fp = OpenArea();
		Assert.True(fp.components.premium.activeSelf);
		string[] features = { "multi_profile", "reports", "offline" };
		// Each tap is paired by index with the feature its teaser should name, and each round must
		// return to no subscreen before the next.
		Action[] taps = { fp.actions.OnClickStudentProfile, fp.actions.OnClickProgressReports, fp.actions.OnClickOfflineMode };
		for (int i = 0; i < 3; i++)
		{
			taps[i]();
			Frames();
			Assert.Equal(Sub.Teaser, fp.subscreen);
			Assert.Equal(features[i], One<TeaserMgr>().feature);
			One<TeaserMgr>().OnBackPressed();
			Frames();
			Assert.Equal(Sub.None, fp.subscreen);
		}
	}

	[Fact]
	public void SubscriberGetsProfileAndReports()
	{
		ForParentsController fp = OpenArea(Subscribe);
		Assert.False(fp.components.premium.activeSelf);
		fp.actions.OnClickStudentProfile();
		Frames();
		UniWebView page = One<MultiprofileWebview>().GetComponentInChildren<UniWebView>();
		// The profile page is the user's own profiles path on the server.
		Assert.EndsWith("/users/" + Id + "/profiles", page.currentUrl);
		// Navigating to the close scheme is how the web page ends the subscreen.
		page.StandIn_Navigate("uniwebview://close");
		Assert.Equal(Sub.None, fp.subscreen);

		fp.actions.OnClickProgressReports();
		ReportsController reports = null;
		// The condition assigns reports as it polls, so the loaded screen is available below once
		// its daily report is set.
		Assert.True(Engine.RunUntil(() => (reports = One<ReportsController>()) != null && reports.dailyReport != null, 300));
		int child = RalrezoManager.GetInstance().user.getCurrentChild().id;
		// Both the weekly and the daily report are requested for the current child's id.
		Assert.Contains(Host.Server.Requests, r => r.Path == "/v1/reports/" + child + "/weekly");
		Assert.Contains(Host.Server.Requests, r => r.Path == "/v1/reports/" + child + "/daily");
		// With nothing played, the child's name, a weekly time of "0" and a hidden error are
		// expected.
		Assert.Equal(("Kid", "0", false), (reports.childName.text, reports.weeklyTime.text, reports.error.activeSelf));
		reports.Close();
		Assert.Equal(Sub.None, fp.subscreen);
	}

	/// <summary>A tap on the home's tile of an activity, into its scene.</summary>
	static void Tap(string id, string scene)
	{
		Home.GetActivityItem(id).GetComponent<ActivityItemController>().actions.ON_ACTIVITY_CLICK();
		// Each waiting frame also sleeps 2 ms, so wall-clock time passes while the scene loads; up
		// to 1500 frames.
		Assert.True(Engine.RunUntil(() => { System.Threading.Thread.Sleep(2); return SceneManager.GetActiveScene().name == scene; }, 1500));
	}

	[Fact]
	public void DailyReportShowsTheTimeAndActivitiesPlayedToday()
	{
		ForParentsController fp = OpenArea(Subscribe, () =>
		{
			Tap("video_abc", "VideoRaw");   // played to its end
			Assert.True(TestApp.RunUntilScene("Home", 900));
			Tap("game_bp1", "BP1");   // left by its back button after a minute
			Frames(1800);
			One<Belsadex.Bravetor.Lessons.L1.BP1Controller>().clickBackButton();
			Assert.True(TestApp.RunUntilScene("Home"));
			Frames(30);
		});
		fp.actions.OnClickProgressReports();
		ReportsController reports = null;
		Assert.True(Engine.RunUntil(() => (reports = One<ReportsController>()) != null && reports.dailyReport != null, 300));
		// The activities of the report's first day, in the order they were played.
		JSON[] played = reports.dailyReport.ToArray<JSON>("days")[0].ToArray<JSON>("activities");
		Assert.Equal(new[] { "video_abc", "game_bp1" }, played.Select(a => a.ToString("activity", "")));
		int video = played[0].ToInt("time_played", 0), game = played[1].ToInt("time_played", 0);
		// At least 10 s for the video and 60 s for the game. The daily label is the total in whole
		// minutes by integer division, for example 15 + 75 = 90 seconds shows "1".
		Assert.True(video >= 10 && game >= 60);
		Assert.Equal(((video + game) / 60).ToString(), reports.dailyTime.text);
	}

	[Fact]
	public void MenuScreens()
	{
		ForParentsController fp = OpenArea();
		// Cleared so the two URLs opened next are the only entries.
		Engine.OpenedUrls.Clear();
		fp.actions.OnClickOurMethod();
		fp.actions.OnClickPrintables();
		// Both open outside the app; the printables link carries the game and version code as its
		// query.
		Assert.Equal(new[] { Host.Server.Domain + "/our-method", Host.Server.Domain + "/printables?game=" + ContextAPI.game + "&v=" + ContextAPI.versionCode }, Engine.OpenedUrls);
		// The subscreen is checked after focus returns from the outside link.
		Engine.Focus(true);
		Assert.Equal(Sub.None, fp.subscreen);

		fp.actions.OnClickLearningGears();
		Frames();
		One<LearningGearController>().OnClickClose();
		Assert.Equal(Sub.None, fp.subscreen);

		fp.actions.OnClickHelpSupport();
		Frames();
		UniWebView page = One<ZendeskWebViewController>().GetComponentInChildren<UniWebView>();
		Assert.Equal(Host.Server.Domain + "/support", page.currentUrl);
		page.StandIn_Navigate("uniwebview://close");
		Assert.Equal(Sub.None, fp.subscreen);

		fp.actions.OnClickRateUs();
		Frames();
		One<RateUsController>().OnClickStar(5);
		Assert.True(One<RateUsController>().thanksScreen.activeSelf);
		One<RateUsController>().OnClickClose();
		Assert.Equal(Sub.None, fp.subscreen);

		fp.actions.OnClickPremium();
		Assert.True(SubscriptionController.GetInstance().components.canvas.enabled);
		SubscriptionController.GetInstance().Hide();
		Assert.Equal(Sub.None, fp.subscreen);

		fp.actions.OnClickBravetorLive();
		Frames();
		Assert.True(LKLiveTeaserController.instance.screens[0].gameObject.activeSelf);
		LKLiveTeaserController.instance.ON_CLICK_BACK();
		Frames();
		// Compared with == rather than Assert.Null so Unity's equality counts a destroyed instance
		// as null.
		Assert.True(LKLiveTeaserController.instance == null);

		fp.actions.OnClickManageSubscription();
		Assert.True(Engine.RunUntil(() => MSC.GetInstance() != null && MSC.GetInstance().canvas.enabled, 300));
		MSC.Close();
		Assert.Equal(Sub.None, fp.subscreen);
	}

	[Fact]
	public void GalrotroCancel()
	{
		ForParentsController fp = OpenArea(u => { Subscribe(u); u.SubscriptionPlatform = "galrotro"; });
		Assert.True(fp.components.galrotroManagement.activeSelf);
		// Ticket count before the action, so only the ticket it files is inspected.
		int tickets = Host.Server.Tickets.Count;
		fp.actions.OnClickGalrotroManagement();
		Frames();
		// Confirming the dialog sends the cancel request; exactly one new ticket mentioning
		// galrotro is expected, then a success text.
		One<ConfirmScreen>().OnClick(true);
		TextScreen text = null;
		Assert.True(Engine.RunUntil(() => (text = One<TextScreen>()) != null, 300));
		Assert.Contains("galrotro", Host.Server.Tickets.Skip(tickets).Single());
		Assert.Equal(Localization.GetText("APIResponse.success"), text.description.text);
		text.Close();
		Assert.True(Sent("galrotro_cancel_exit"));
	}

	[Fact]
	public void InviteFriendSharesLinksWithUserId()
	{
		ForParentsController fp = OpenArea();
		fp.actions.OnClickInviteFriend();
		Assert.True(Engine.RunUntil(() => Referral != null, 100));
		Frames();
		ReferralController r = Referral;
		// Alpha 1 on the no-reward canvas and 0 on the rewarded one: a user without a reward gets
		// the plain invite.
		Assert.Equal((1f, 0f), (r.components.canvasNoRewarded.alpha, r.components.canvasRewarded.alpha));
		Assert.False(r.components.noRewardedButtons.buttonWhatsApp.activeSelf); // not installed on the device
		Engine.OpenedUrls.Clear();
		Facebook.Unity.FB.StandIn_Calls.Clear();
		r.OnMailClick();
		r.OnWhatsAppClick();
		r.OnFacebookClick();
		r.OnOtherClick();
		string d = Host.Server.Domain;
		// Each channel builds its own link from the domain, a per-channel path (/r/email, /r/ws,
		// /r/fb) and the user id. Mail and WhatsApp escape the link into the message text;
		// Facebook shares the link itself.
		Assert.Equal("mailto:?subject=Learn%20with%20us&body=Try%20this%20app%3A%20" + Uri.EscapeDataString(d + "/r/email?u=" + Id), Engine.OpenedUrls[0]);
		Assert.Equal("whatsapp://send?text=Try%20this%20app%3A%20" + Uri.EscapeDataString(d + "/r/ws?u=" + Id), Engine.OpenedUrls[1]);
		Assert.Contains("ShareLink " + d + "/r/fb?u=" + Id, Facebook.Unity.FB.StandIn_Calls);
		Assert.True(Sent("referral_sent", "other"));
		// Only requests sent after the close are searched for one to the user's path.
		int requests = Host.Server.Requests.Count;
		r.OnBackClick();
		Frames();
		Assert.Null(Referral);
		Assert.Equal(Sub.None, fp.subscreen);
		Assert.Contains(Host.Server.Requests.Skip(requests), q => q.Path.StartsWith("/users/" + Id));
	}

	[Fact]
	public void RewardedReferralShowsDaysLeft()
	{
		// The reward expires ten days from today, so the slider is expected at 10 of a maximum of
		// 30 with the text "10 days left".
		string reward = "{\"id\":\"r1\",\"promotion_id\":\"standin_referral_1\",\"expiration_at\":\"" + DateTime.Today.AddDays(10).ToString("yyyy-MM-dd") + "\"}";
		ForParentsController fp = OpenArea(u => { Subscribe(u); u.Rewards.Add(reward); });
		Assert.True(fp.components.invite.activeSelf); // a subscriber with a reward still gets the invite button
		fp.actions.OnClickInviteFriend();
		Assert.True(Engine.RunUntil(() => Referral != null, 100));
		Frames();
		ReferralComponents c = Referral.components;
		Assert.Equal((0f, 1f), (c.canvasNoRewarded.alpha, c.canvasRewarded.alpha));
		Assert.Equal((10f, 30f, "10 days left"), (c.daysLeftSlider.value, c.daysLeftSlider.maxValue, c.sliderText.text));
	}

	[Fact]
	public void InvitationAttributionIsSentAtSignUp()
	{
		BackendServer server = TestApp.Start();
		Assert.True(TestApp.RunUntilScene("Onboarding"));
		// The label is the base64 form of a small JSON with type invitation and the inviter's user
		// id.
		Func<string, string> label = id => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("{\"type\":\"invitation\",\"user_id\":\"" + id + "\"}"));
		AdjustMgr.GetInstance().SetAttribution("tok", "name", "net", "group", "invitation", "camp", label("42"));
		AdjustMgr.GetInstance().SetAttribution("tok", "name", "net", "group", "invitation", "camp", label("43")); // the first inviter is kept
		Assert.Equal("42", PlayerPrefs.GetString("INVITED_BY_USERID"));
		string mail = "inv" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@test.io";
		bool done = false;
		// The account is created straight through the API with the anonymous id; the callback
		// records success.
		RalrezoAPI.getInstance().CreateAndLoginUser(mail, "secret1", "", RalrezoManager.GetInstance().user.anonymousID, (ok, txt, err) => done = ok);
		Assert.True(Engine.RunUntil(() => done, 300));
		// The server stores the first inviter, 42, as the referral of the new account.
		lock (server.Users) Assert.Equal("42", server.Users.Single(u => u.Email == mail).ReferralUserId);
	}

	// A launch of a returning user to the kids' home; whether the push prompt shows there.
	static bool PushPromptShown(string data)
	{
		TestApp.StartReturningUser(data);
		Assert.True(TestApp.RunUntilScene("KidsMode"));
		Frames(30);
		// A live prompt object means the prompt is showing.
		return NotificationController.gameObject != null;
	}

	[Fact]
	public void PushPromptRules()
	{
		// Each new data path behaves as a fresh device with no saved prompt state.
		string data = TestApp.NewDataPath();
		Assert.True(PushPromptShown(data)); // the first login (count 0 of loginTimes 3)
		// Choosing later and saving makes the next launch on the same data skip the prompt.
		NotificationController.gameObject.GetComponent<NotificationController>().SelectLater();
		PlayerPrefs.Save();
		Assert.False(PushPromptShown(data)); // count 1
		data = TestApp.NewDataPath();
		Assert.True(PushPromptShown(data));
		lock (Host.Server.Events) s_events = Host.Server.Events.Count;
		NotificationController.gameObject.GetComponent<NotificationController>().SelectYes();
		Assert.Null(NotificationController.gameObject);
		Assert.True(Sent("push_result", "yes"));
		PlayerPrefs.Save();
		// Accepting stores "False", so the prompt is off for later launches.
		Assert.Equal("False", PlayerPrefs.GetString("showPushNotification"));
	}

	static void Link(string query)
	{
		// A pause and resume make the app handle the link set just before, as on returning to the
		// foreground.
		DeepLinkMgr.GetInstance().SetDeeplink("app://open?" + query);
		Engine.Pause(true);
		Engine.Pause(false);
		Frames();
	}

	[Fact]
	public void DeepLinks()
	{
		ForParentsController fp = OpenArea();
		fp.actions.OnClickExit();
		Frames();
		Link("action=show_forparents&screen_name=learning_gears"); // from the home, without the gate
		fp = Area();
		Assert.Equal(Sub.LearningGears, fp.subscreen);
		Link("action=referral"); // not run while a subscreen is open
		Assert.Null(Referral);
		One<LearningGearController>().OnClickClose();
		// A paywall link opens the area's premium subscreen.
		Link("action=paywall&product=monthly");
		Assert.Equal(Sub.Premium, fp.subscreen);
		SubscriptionController.GetInstance().Hide();
		Link("action=referral");
		Assert.NotNull(Referral);
		Referral.OnBackClick();
		Frames();
		// The topic link selects that topic on the home.
		Link("action=select_topic&topic_id=family");
		Assert.Equal("family", Home.GetCurrentTopicItem().topic.ID);
		Link("action=offer");
		Assert.True(SubscriptionController.GetInstance().components.canvas.enabled);
		SubscriptionController.GetInstance().Hide();
		// A push carrying fromReferral opens the referral screen as well.
		PushNotificationsMgr.GetInstance().OnPush(new Dictionary<string, object> { { "fromReferral", "true" } });
		Assert.True(Engine.RunUntil(() => Referral != null, 300));
	}
}
