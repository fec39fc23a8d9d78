using System;
using System.Linq;
using System.Text.RegularExpressions;
using ServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ParentsTests
{
	static int s_events;

	/// <summary>A returning user on the educators' home (the saved home mode), then the home's parents' button and its gate.</summary>
	static ForParentsController OpenArea(Action<ServerUser> onServer = null)
	{
		ServerUser user = TestApp.StartReturningUser(null, false);
		PlayerPrefs.SetString(AppController.KEY_HOME_MODE, AppController.MODE_EDUCATORS);
		PlayerPrefs.Save();
		if (onServer != null) lock (Host.Server.Users) onServer(user);
		SceneManager.LoadScene(Host.FirstScene);
		Assert.True(TestApp.RunUntilScene("Home"));
		EducatorsModeController home = null;
		Assert.True(Engine.RunUntil(() => (home = UIMgr.GetInstance().GetController<EducatorsModeController>()) != null && home.GetCurrentTopicItem() != null, 600));
		Engine.RunUntil(() => false, 30);
		lock (Host.Server.Events) s_events = Host.Server.Events.Count;
		home.OpenForParents(true);
		AnswerGate();
		return Area();
	}

	static ForParentsController Area()
	{
		ForParentsController fp = null;
		Assert.True(Engine.RunUntil(() => (fp = UIMgr.GetInstance().GetController<ForParentsController>()) != null, 100));
		Engine.RunUntil(() => false, 5);
		return fp;
	}

	/// <summary>Answers the parental gate as a grown-up: reads the two numbers of its question and types the product.</summary>
	static void AnswerGate()
	{
		ParentalControl gate = UnityEngine.Object.FindObjectOfType<ParentalControl>();
		int[] n = Regex.Matches(gate.question.text, @"\d+").Select(m => int.Parse(m.Value)).ToArray();
		foreach (char d in (n[0] * n[1]).ToString()) gate.ON_CLICK_NUMBER(d - '0');
	}

	static bool Sent(string name) { return Engine.RunUntil(() => { lock (Host.Server.Events) return Host.Server.Events.Skip(s_events).Any(e => e.Contains("\"name\":\"" + name + "\"")); }, 300); }
	static T One<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
	static void Frames(int n = 5) { Engine.RunUntil(() => false, n); }
	static void Subscribe(ServerUser u) { u.Customer = true; u.SubscriptionPlatform = "google"; u.SubscriptionExpiration = DateTime.UtcNow.AddDays(30); }

	[Fact]
	public void OpenAndCloseArea()
	{
		ForParentsController fp = OpenArea();
		EducatorsModeController home = UIMgr.GetInstance().GetController<EducatorsModeController>();
		Assert.Equal(AppScreen.ForParents, AppController.GetInstance().appScreen);
		Assert.False(home.components.homeCanvas.enabled);
		Assert.True(Sent("parents_enter"));
		fp.actions.OnClickExit();
		Frames();
		Assert.Equal(AppScreen.Home, AppController.GetInstance().appScreen);
		Assert.True(home.components.homeCanvas.enabled);
		Assert.Null(UIMgr.GetInstance().GetController<ForParentsController>());
		Assert.True(Sent("parents_exit"));
	}

	[Fact]
	public void NonSubscriberGetsTeasers()
	{
		ForParentsController fp = OpenArea();
		Assert.True(fp.components.premium.activeSelf);
		foreach (Action tap in new Action[] { fp.actions.OnClickStudentProfile, fp.actions.OnClickProgressReports, fp.actions.OnClickOfflineMode })
		{
			tap();
			Frames();
			Assert.Equal(ForParentsController.SubScreen.Teaser, fp.subscreen);
			TeaserMgr teaser = One<TeaserMgr>();
			Console.WriteLine("teaser " + teaser.feature);
			teaser.OnBackPressed();
			Frames();
			Assert.Equal(ForParentsController.SubScreen.None, fp.subscreen);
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
		Console.WriteLine("profile " + page.currentUrl);
		page.StandIn_Navigate("uniwebview://close");
		Frames();
		Assert.Equal(ForParentsController.SubScreen.None, fp.subscreen);

		fp.actions.OnClickProgressReports();
		ReportsController reports = null;
		Assert.True(Engine.RunUntil(() => (reports = One<ReportsController>()) != null && reports.dailyReport != null, 300));
		Console.WriteLine("reports " + reports.childName.text + " " + reports.weeklyTime.text + " " + string.Join(",", Host.Server.Requests.Where(r => r.Path.Contains("reports"))));
		reports.Close();
		Frames();
		Assert.Equal(ForParentsController.SubScreen.None, fp.subscreen);
	}

	[Fact]
	public void MenuScreens()
	{
		ForParentsController fp = OpenArea();
		Engine.OpenedUrls.Clear();
		fp.actions.OnClickOurMethod();
		fp.actions.OnClickPrintables();
		Console.WriteLine("urls " + string.Join(" ", Engine.OpenedUrls));
		Engine.Focus(true);
		Assert.Equal(ForParentsController.SubScreen.None, fp.subscreen);

		fp.actions.OnClickLearningGears();
		Frames();
		One<LearningGearController>().OnClickClose();
		Assert.Equal(ForParentsController.SubScreen.None, fp.subscreen);

		fp.actions.OnClickHelpSupport();
		Frames();
		UniWebView page = One<ZendeskWebViewController>().GetComponentInChildren<UniWebView>();
		Console.WriteLine("help " + page.currentUrl);
		page.StandIn_Navigate("uniwebview://close");
		Frames();
		Assert.Equal(ForParentsController.SubScreen.None, fp.subscreen);

		fp.actions.OnClickRateUs();
		Frames();
		RateUsController rate = One<RateUsController>();
		rate.OnClickStar(5);
		Assert.True(rate.thanksScreen.activeSelf);
		rate.OnClickClose();
		Assert.Equal(ForParentsController.SubScreen.None, fp.subscreen);

		fp.actions.OnClickPremium();
		Frames();
		Assert.True(SubscriptionController.GetInstance().components.canvas.enabled);
		SubscriptionController.GetInstance().Hide();
		Assert.Equal(ForParentsController.SubScreen.None, fp.subscreen);

		fp.actions.OnClickBravetorLive();
		Frames();
		Assert.True(LKLiveTeaserController.instance.screens[0].gameObject.activeSelf);
		LKLiveTeaserController.instance.ON_CLICK_BACK();
		Frames();
		Assert.True(LKLiveTeaserController.instance == null);

		fp.actions.OnClickManageSubscription();
		Assert.True(Engine.RunUntil(() => Belsadex.Bravetor.UI.ManageSubscription.ManageSubscriptionController.GetInstance() != null, 100));
		Frames(30);
		Belsadex.Bravetor.UI.ManageSubscription.ManageSubscriptionController.Close();
		Frames();
		Assert.Equal(ForParentsController.SubScreen.None, fp.subscreen);
	}

	[Fact]
	public void GalrotroCancel()
	{
		ForParentsController fp = OpenArea(u => { Subscribe(u); u.SubscriptionPlatform = "galrotro"; });
		Assert.True(fp.components.galrotroManagement.activeSelf);
		fp.actions.OnClickGalrotroManagement();
		Frames();
		ConfirmScreen confirm = One<ConfirmScreen>();
		Console.WriteLine("confirm " + confirm);
	}

	[Fact]
	public void InviteFriend()
	{
		ForParentsController fp = OpenArea();
		fp.actions.OnClickInviteFriend();
		ReferralController referral = null;
		Assert.True(Engine.RunUntil(() => (referral = UIMgr.GetInstance().GetController<ReferralController>()) != null, 100));
		Frames();
		Assert.Equal(1f, referral.components.canvasNoRewarded.alpha);
		Engine.OpenedUrls.Clear();
		referral.OnMailClick();
		referral.OnWhatsAppClick();
		referral.OnFacebookClick();
		referral.OnOtherClick();
		Frames();
		Console.WriteLine("share " + string.Join(" ", Engine.OpenedUrls) + " " + string.Join(" ", Facebook.Unity.FB.StandIn_Calls));
		referral.OnBackClick();
		Frames();
		Assert.Equal(ForParentsController.SubScreen.None, fp.subscreen);
	}
}
