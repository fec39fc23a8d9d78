/*
 * Covers the screens and prompts that can open over the kids' home: the tutorial video, the
 * minigame test, paywall teasers, the live teaser, the referral screen, the offline popup and deep
 * links. Home starts a returning user and lets a test change that user on the server under its
 * lock. It also records how many events the server already holds, marks the push prompt as
 * answered and waits for the home controller. Sent then counts only events after that point,
 * polling for up to 300 frames. Tests that change server config or the network state put them back
 * in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using ServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class KidsHomePromptsTests
{
	/// <summary>
	/// Index into the server's event list at the most recent Home, shared by every test in the
	/// class and reset by each Home call.
	/// </summary>
	static int s_events;

	/// <summary>A returning user's start to the kids' home (onUser sets up the server's user), the push prompt answered beforehand.</summary>
	static KidsModeController Home(Action<ServerUser> onUser = null, string data = null)
	{
		ServerUser u = TestApp.StartReturningUser(data, false);
		// The callback runs under the user list's lock, so changes such as the cohort are in place
		// before the scene loads.
		lock (Host.Server.Users) onUser?.Invoke(u);
		lock (Host.Server.Events) s_events = Host.Server.Events.Count;
		// Stored as the string "False", so the push prompt is treated as already answered.
		PlayerPrefs.SetString("showPushNotification", "False");
		SceneManager.LoadScene(Host.FirstScene);
		KidsModeController home = null;
		Assert.True(Engine.RunUntil(() => (home = UIMgr.GetInstance().GetController<KidsModeController>()) != null, 3000));
		// Three more frames let the home finish setting up after its controller appears.
		Engine.RunFrames(3);
		return home;
	}

	/// <summary>
	/// Makes the user a customer whose subscription ends 30 days from now.
	/// </summary>
	static void Subscribe(ServerUser u) { u.Customer = true; u.SubscriptionPlatform = "google"; u.SubscriptionExpiration = DateTime.UtcNow.AddDays(30); }
	/// <summary>
	/// Counts events after s_events whose text contains "name":"&lt;name&gt;". It returns true once
	/// there are at least n of them, or false after 300 frames.
	/// </summary>
	static bool Sent(string name, int n = 1) { return Engine.RunUntil(() => { lock (Host.Server.Events) return Host.Server.Events.Skip(s_events).Count(e => e.Contains("\"name\":\"" + name + "\"")) >= n; }, 300); }
	static T One<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
	/// <summary>
	/// A pause followed by a resume is the point at which the pending deep link is acted on.
	/// </summary>
	static void Link(string url) { DeepLinkMgr.GetInstance().SetDeeplink(url); Engine.Pause(true); Engine.Pause(false); }
	static ActivityInterface Act(string id) { return AppController.GetInstance().GetActivity(id); }
	/// <summary>
	/// Null while the referral screen is not open.
	/// </summary>
	static ReferralController Referral { get { return UIMgr.GetInstance().GetController<ReferralController>(); } }

	static void AnswerGate()
	{
		// Reads every integer in the gate question, multiplies the first two and taps the
		// product's digits in order. For example, 7 and 8 give 56, which taps 5 and then 6. d -
		// '0' turns a digit character into its value.
		int[] n = System.Text.RegularExpressions.Regex.Matches(One<ParentalControl>().question.text, @"\d+").Select(m => int.Parse(m.Value)).ToArray();
		foreach (char d in (n[0] * n[1]).ToString()) One<ParentalControl>().ON_CLICK_NUMBER(d - '0');
	}

	[Fact]
	public void TutorialPlaysItsVideoFullScreenSkipStopsItAndItShowsOnce()
	{
		// EID265 (cohorts E and F) names the tutorial's video activity.
		string data = TestApp.NewDataPath();
		// A new data path starts the user with empty local state, so the tutorial is due.
		KidsModeController home = Home(u => u.Cohort = "E", data);
		Assert.True(TutorialMgr.GetInstance().IsTutorialRunning());
		Assert.True(home.kidsVideo.IsFullScreen() && home.tutorial.skipButton.gameObject.activeSelf);
		Assert.Equal(((ActivityVideoRaw)Act("video_abc")).GetURL(), home.kidsVideo.mediaPlayer.m_strFileName);
		Assert.True(Sent("tutorial_enter"));
		home.tutorial.ON_CLICK_SKIP();
		Assert.False(TutorialMgr.GetInstance().IsTutorialRunning() || home.tutorial.skipButton.gameObject.activeSelf);
		Assert.True(Sent("tutorial_exit"));
		Assert.True(Engine.RunUntil(() => !home.kidsVideo.IsFullScreen(), 100));
		// The second start reuses the same data path, so the skipped tutorial must not show again.
		Home(u => u.Cohort = "E", data);
		Assert.False(TutorialMgr.GetInstance().IsTutorialRunning() || TutorialMgr.GetInstance().HasToShowTutorial());
	}

	[Fact]
	public void MinigameTestOpensWhenTheHomeShowsAfterAnActivityEverySecondTime()
	{
		KidsModeController home = Home();
		// The book's four words, each with a picture and a sound: it can host the test.
		ActivityInterface book = Act("book_family");
		home.SelectActivity(book);
		// The book must be downloaded before the preview can open it.
		Assert.True(Engine.RunUntil(() => book.IsDownloaded(false), 600));
		home.actions.OnClickPreview();
		Assert.True(TestApp.RunUntilScene("Audiobook", 900));
		// The book starts (its info.json read from its bundle) on its first frame, before a tap can close it.
		Engine.Frame();
		Assert.Equal("My family", One<AudiobookController>().Title.text);
		One<AudiobookController>().ON_CLICK_CLOSE();
		Assert.True(TestApp.RunUntilScene("KidsMode", 900));
		// The minigame test is expected right after returning from the book.
		Assert.NotNull(One<PuzzleTest>());
		MinigameTestMgr.GetInstance().Close();
		Engine.RunFrames(2);
		// minTimesToShow 2: the next show of the home passes, the one after offers it again.
		home.Show();
		Engine.RunFrames(2);
		Assert.Null(One<PuzzleTest>());
		home.Show();
		Assert.NotNull(One<PuzzleTest>());
	}

	[Fact]
	public void PaywallTeasersFromThePremiumButtonOpenAndClose()
	{
		KidsModeController home = Home();
		// The premium button opens the parental gate first, and the paywall appears only after the
		// right answer.
		home.actions.OnClickPremium();
		AnswerGate();
		Assert.True(Engine.RunUntil(() => One<SubscriptionScreenPayMain>() != null, 100));
		One<SubscriptionScreenPayMain>().ON_CLICK_TEASER_OFFLINE();
		Engine.RunFrames(2);
		Assert.Equal("offline", One<TeaserMgr>().feature);
		One<TeaserMgr>().GetComponent<TeaserActions>().OnBackPressed();
		Assert.True(Sent("teaser_exit"));
		// The back button must close the teaser as well as send teaser_exit.
		Assert.Null(One<TeaserMgr>());
		One<SubscriptionScreenPayMain>().ON_CLICK_TEASER_REPORTS();
		Engine.RunFrames(2);
		One<TeaserMgr>().GetComponent<TeaserActions>().OnButtonPressed();
		Engine.RunFrames(2);
		Assert.Null(One<TeaserMgr>());
		// The paywall must still be showing after a teaser closes through its main button.
		Assert.True(SubscriptionController.GetInstance().components.canvas.enabled);
	}

	[Fact]
	public void LKLiveTeaserOpensForASubscriberAndGoesThroughItsScreens()
	{
		// The app is started if needed, so the server config exists and can be edited before Home.
		if (Host.Server == null) TestApp.Start(null, false);
		JsonObject exps = Host.Server.Config["experiments"].AsObject();
		// Turns on the experiment for cohort L. The test later checks that the scheduling URL ends
		// with the user's escaped email.
		exps["EID244"] = JsonNode.Parse("{\"enabled\":true,\"platform\":[\"android\"],\"cohorts\":[\"L\"],\"learnMoreVideo\":\"$DOMAIN/files/video/lklive.mp4\",\"schedulingURL\":\"$DOMAIN/lklive?e=#EMAIL#\"}");
		try
		{
			Home(u => { u.Cohort = "L"; Subscribe(u); });
			LKLiveTeaserController live = LKLiveTeaserController.instance;
			Assert.NotNull(live);
			// The three screens must show in order: the first at start, then learn more, then
			// scheduling.
			Assert.True(live.screens[0].gameObject.activeSelf);
			live.ON_CLICK_LEARN_MORE();
			Assert.True(live.screens[1].gameObject.activeSelf);
			live.ON_CLICK_SCHEDULE();
			Assert.True(live.screens[2].gameObject.activeSelf);
			Assert.EndsWith("?e=" + WWW.EscapeURL(RalrezoManager.User().email), live.schedulingWebview.GetComponent<UniWebView>().url);
			live.ON_SCHEDULING_CLOSE();
			Engine.RunFrames(2);
			Assert.True(LKLiveTeaserController.instance == null);
			Assert.True(Sent("live_exit"));
			Assert.False(UIMgr.GetInstance().IsPopupVisible());
		}
		finally { exps.Remove("EID244"); }
	}

	[Fact]
	public void PushFromReferralOpensTheReferralScreen()
	{
		Home();
		PushNotificationsMgr.GetInstance().OnPush(new Dictionary<string, object> { { "fromReferral", "false" } });
		// With "false", the referral screen must stay closed after 30 frames.
		Engine.RunFrames(30);
		Assert.Null(Referral);
		PushNotificationsMgr.GetInstance().OnPush(new Dictionary<string, object> { { "fromReferral", "true" } });
		Assert.True(Engine.RunUntil(() => Referral != null, 300));
		Assert.True(Sent("referral_enter"));
	}

	[Fact]
	public void OfflinePopupShowsForASubscriberAndOnResume()
	{
		// Subscribe is passed as the user callback, because this popup is checked for a
		// subscriber.
		Home(Subscribe);
		try
		{
			NetworkMgr.GetInstance().SetInternetConnection(false);
			Engine.RunFrames(2);
			Assert.True(OfflinePopupController.gameObject != null && UIMgr.GetInstance().IsPopupVisible());
			OfflinePopupController.instance.ON_CLICK();
			Engine.RunFrames(2);
			// Tapping the popup must remove it.
			Assert.Null(OfflinePopupController.gameObject);
			// Back from the background still offline: it shows again.
			Engine.Pause(true); Engine.Pause(false);
			Assert.NotNull(OfflinePopupController.gameObject);
		}
		finally { NetworkMgr.GetInstance().SetInternetConnection(true); }
	}

	[Fact]
	public void DeepLinksOpenReferralOfferAndTheEducatorsHomeThroughTheGate()
	{
		Home();
		Link("lk://open?action=referral");
		Assert.True(Engine.RunUntil(() => Referral != null, 300));
		// Each link gets a fresh Home, because the previous link left a screen open over it.
		Home();
		Link("lk://open?action=offer");
		Assert.True(Engine.RunUntil(() => One<SubscriptionScreenOffer>() != null && One<SubscriptionScreenOffer>().gameObject.activeSelf, 100));
		foreach (string action in new[] { "show_forparents", "select_topic" })
		{
			Home();
			Link("lk://open?action=" + action);
			AnswerGate();
			Assert.True(TestApp.RunUntilScene(AppController.EDUCATORS_HOME_SCENE, 100));
		}
	}
}
