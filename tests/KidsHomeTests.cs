/*
 * Tests the kids' home itself: building its carousels, selecting by tap and arrows, entering
 * through preview or autoplay, inline video controls, the history carousel, the offline filter,
 * the parents' gate, the new-content gift and deep links. Home first waits for the KidsMode scene
 * and then for the controller. It records the server's event count in s_events before the scene
 * loads. Sent reads the count at once without waiting, so tests wrap it in Until. Shown tells
 * which preview mode is showing by the foreground of its first content item.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class KidsHomeTests
{
	/// <summary>A returning user's start, to the kids' home set up; pushPrompt false answers the push prompt beforehand.</summary>
	static KidsModeController Home(bool pushPrompt = false, string data = null)
	{
		TestApp.StartReturningUser(data, false);
		// The count is taken before the scene loads, so events from this start of the home, such
		// as launcher_enter, are counted.
		lock (Host.Server.Events) s_events = Host.Server.Events.Count;
		// With pushPrompt true, the preference is left alone and the home asks for push permission
		// itself.
		if (!pushPrompt) PlayerPrefs.SetString("showPushNotification", "False");
		SceneManager.LoadScene(Host.FirstScene);
		Assert.True(TestApp.RunUntilScene("KidsMode"));
		KidsModeController home = null;
		Assert.True(Engine.RunUntil(() => (home = UIMgr.GetInstance().GetController<KidsModeController>()) != null, 100));
		Engine.RunFrames(3);
		return home;
	}

	static int s_events;
	/// <summary>How many events of this name the server received since the start.</summary>
	static int Sent(string name) { lock (Host.Server.Events) return Host.Server.Events.Skip(s_events).Count(e => e.Contains("\"name\":\"" + name + "\"")); }

	static bool Until(Func<bool> cond, int frames = 600) { return Engine.RunUntil(cond, frames); }

	[Fact]
	public void HomeSetUpBuildsCarouselsAndShowsThePushPrompt()
	{
		KidsModeController home = Home(true);
		// The activity carousel holds exactly the activities from GetActivities with these
		// arguments, and the first of them is selected.
		Assert.Equal(AppController.GetInstance().GetActivities(true, false, true).Count, home.scroll.activitiesScroll.GetItemsCount());
		Assert.Equal(AppController.GetInstance().GetActivities(true, false, true)[0], home.GetCurrentActivity());
		Assert.True(home.scroll.HasLockedScroll(0));
		Assert.NotNull(home.scroll.activitiesScroll.container.GetComponentInChildren<KidsActivityController>());
		Assert.True(Until(() => Sent("launcher_enter") > 0 && Sent("push_enter") > 0));
		// The push prompt shows because Home(true) left it unanswered.
		Assert.NotNull(NotificationController.gameObject);
		Assert.True(UIMgr.GetInstance().IsPopupVisible());
	}

	static ActivityInterface Act(string id) { return AppController.GetInstance().GetActivity(id); }
	static bool Shown(KidsModeController.PreviewModeContent mode) { return mode.content[0].foreground.activeSelf; }

	[Fact]
	public void SelectByTapArrowsAndLockedShowsPremiumPreview()
	{
		KidsModeController home = Home();
		// Only a fully opaque tile (alpha 1) is tapped.
		KidsActivityController tile = home.scroll.activitiesScroll.container.GetComponentsInChildren<KidsActivityController>().First(t => t.canvasGroup.alpha == 1f && t.activity.ID == "game_si2");
		tile.actions.ON_ACTIVITY_CLICK();
		Assert.True(Until(() => Shown(home.interactableMode)));
		Assert.Equal(Act("game_si2"), home.GetCurrentActivity());
		Assert.Equal(Act("game_si2").PreviewURL, home.kidsVideo.mediaPlayer.m_strFileName);
		// The query string is dropped before checking the file name.
		Assert.EndsWith("game_si2.mp4", home.kidsVideo.mediaPlayer.m_strFileName.Split('?')[0]);
		home.actions.OnClickNext();
		Assert.True(Until(() => home.GetCurrentActivity() == Act("trace_a")));
		home.actions.OnClickPrevious();
		Assert.True(Until(() => home.GetCurrentActivity() == Act("game_si2")));
		// The tap, the next arrow and the previous arrow each send activity_select, so at least
		// three are expected.
		Assert.True(Until(() => Sent("activity_select") >= 3));
		// Three plays of 60 each are recorded before game_mh2 is selected. With those recorded,
		// the home must show the premium preview instead of the playable one.
		for (int i = 0; i < 3; i++) BasicModeMgr.GetInstance().AddActivityPlayed(60f);
		home.SelectActivity(Act("game_mh2"));
		Assert.True(Until(() => Shown(home.premiumMode)));
		Assert.False(Shown(home.interactableMode));
	}

	[Fact]
	public void PreviewTapAndAutoplayEnterTheActivity()
	{
		KidsModeController home = Home();
		home.actions.OnClickPreview();
		Assert.True(TestApp.RunUntilScene("LoadingScreen", 100));
		// Entering through the preview puts the activity into history.
		Assert.Contains(home.GetCurrentActivity(), ActivityHistoryMgr.GetInstance().GetItems());

		home = Home();
		// With no input, autoplay must fire within AUTOPLAY_TIME divided by the frame time, plus
		// 30 frames. For example, 10 seconds at 0.02 s a frame gives 530 frames.
		Assert.True(TestApp.RunUntilScene("LoadingScreen", (int)(KidsModeController.AUTOPLAY_TIME / Time.deltaTime) + 30));
	}

	/// <summary>Selects the video, which plays inline, then runs it full screen to its end.</summary>
	static KidsVideoController WatchVideo(KidsModeController home)
	{
		home.SelectActivity(Act("video_abc"));
		KidsVideoController video = home.kidsVideo;
		Assert.True(Until(() => video.IsPlaying()));
		// Selecting the video plays it inline in the video mode, not full screen.
		Assert.True(Shown(home.videoMode) && video.IsVisible() && !video.IsFullScreen());
		home.actions.OnClickPreview();
		Assert.True(video.IsFullScreen());
		// The video enters history while it plays full screen, and full screen ends when the video
		// ends.
		Assert.True(Until(() => ActivityHistoryMgr.GetInstance().GetItems().Contains(Act("video_abc"))));
		Assert.True(Until(() => !video.IsFullScreen()));
		return video;
	}

	[Fact]
	public void VideoControlsPauseSeekFullScreenAndEnd()
	{
		KidsModeController home = Home();
		home.SelectActivity(Act("video_abc"));
		KidsVideoController video = home.kidsVideo;
		Assert.True(Until(() => video.IsPlaying()));
		// The play button toggles: the first press pauses, the second resumes.
		home.actions.OnClickPlayVideo();
		Assert.Equal(MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED, video.mediaPlayer.GetCurrentState());
		home.actions.OnClickPlayVideo();
		Assert.True(video.IsPlaying());
		home.actions.OnPointerDownSeekVideo();
		video.videoSeekSlider.value = 0.5f;
		home.actions.OnPointerUpSeekVideo();
		Assert.True(Until(() => video.IsPlaying()));
		// The seek to the slider's midpoint must land between half and three quarters of the
		// clip's duration constant, which leaves room for the playback after the seek.
		Assert.InRange(video.mediaPlayer.GetSeekPosition(), MediaPlayerCtrl.StandIn_DurationMs / 2, MediaPlayerCtrl.StandIn_DurationMs * 3 / 4);
		WatchVideo(home);
	}

	[Fact]
	public void HistoryToggleSwitchesCarouselsOnceAVideoWasWatched()
	{
		KidsModeController home = Home();
		WatchVideo(home);
		// History opens from ActivityHistoryMgr.MIN_ITEMS_TO_ENTER (4) entries on.
		home.changeScrollButton.ON_CLICK();
		// With only the watched video in history, the toggle must not switch carousels.
		Assert.False(home.IsOnHistory());
		foreach (string id in new[] { "game_bp1", "game_si2", "trace_a" }) ActivityHistoryMgr.GetInstance().Add(Act(id));
		Assert.False(home.scroll.HasLockedScroll(0));
		Assert.Equal(4, home.scroll.historyScroll.GetItemsCount());
		home.changeScrollButton.ON_CLICK();
		Assert.True(home.IsOnHistory());
		// The last entry added, trace_a, becomes the current activity when history opens.
		Assert.Equal(Act("trace_a"), home.GetCurrentActivity());
		// Exactly one history_enter is expected, from the single switch into history.
		Assert.True(Until(() => Sent("history_enter") == 1));
		home.changeScrollButton.ON_CLICK();
		Assert.False(home.IsOnHistory());
	}

	[Fact]
	public void OfflineRemovesNotDownloadedActivitiesAndOnlineRestoresThem()
	{
		KidsModeController home = Home();
		int all = home.scroll.activitiesScroll.GetItemsCount();
		try
		{
			NetworkMgr.GetInstance().SetInternetConnection(false);
			Engine.RunFrames(2);
			// Going offline must drop activities that are not downloaded. Unlike for a subscriber,
			// no offline popup shows.
			Assert.True(home.scroll.activitiesScroll.GetItemsCount() < all);
			Assert.Null(OfflinePopupController.gameObject);
		}
		finally { NetworkMgr.GetInstance().SetInternetConnection(true); }
		// Two frames let the carousel rebuild after going back online.
		Engine.RunFrames(2);
		Assert.Equal(all, home.scroll.activitiesScroll.GetItemsCount());
	}

	static void AnswerGate()
	{
		ParentalControl gate = UnityEngine.Object.FindObjectOfType<ParentalControl>();
		int[] n = System.Text.RegularExpressions.Regex.Matches(gate.question.text, @"\d+").Select(m => int.Parse(m.Value)).ToArray();
		// Multiplies the first two numbers in the question and taps each digit of the product.
		foreach (char d in (n[0] * n[1]).ToString()) gate.ON_CLICK_NUMBER(d - '0');
	}

	[Fact]
	public void ParentsButtonGoesThroughTheGateToTheEducatorsHomeAndPremiumOpensThePaywall()
	{
		KidsModeController home = Home();
		home.actions.OnClickPremium();
		AnswerGate();
		// The paywall must open after the gate before the parents' button is tried.
		Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<SubscriptionController>() != null, 100));
		Engine.RunFrames(2);
		home.actions.OnClickParents();
		AnswerGate();
		Assert.True(TestApp.RunUntilScene(AppController.EDUCATORS_HOME_SCENE, 100));
		// Leaving for the educators' home must also end kids mode.
		Assert.False(AppController.GetInstance().IsKidsMode());
	}

	[Fact]
	public void NewContentGiftOpensOnFirstInitAndCloses()
	{
		if (Host.Server == null) TestApp.Start(null, false);
		// Finds game_si2 in every topic's categories in the server config.
		JsonObject si2 = Host.Server.Config["topics"].AsArray().SelectMany(t => t["categories"].AsArray()).SelectMany(c => c["activities"].AsArray()).Cast<JsonObject>().First(a => (string)a["id"] == "game_si2");
		JsonNode old = si2["time_activating"].DeepClone();
		// Setting the activation time to now makes game_si2 count as new content. The old value is
		// cloned so the finally block can put it back.
		si2["time_activating"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		try
		{
			// newContent.minTimesToShow 1: the first launch only counts, the second opens the gift.
			string data = TestApp.NewDataPath();
			Home(false, data);
			Assert.Null(NewContentController.instance);
			KidsModeController home = Home(false, data);
			NewContentController gift = NewContentController.instance;
			Assert.NotNull(gift);
			// The gift selects the new activity in the carousel.
			Assert.Equal(Act("game_si2"), home.GetCurrentActivity());
			Assert.True(Until(() => Sent("newcontent_enter") == 1));
			// Once the gift has shown, no activity counts as new any more.
			Assert.Empty(AppController.GetInstance().GetNewActivities());
			gift.OpenGift();
			gift.Explode();
			// Opening and exploding the gift must close it within 900 frames and leave no popup.
			Assert.True(Until(() => NewContentController.instance == null, 900));
			Assert.False(UIMgr.GetInstance().IsPopupVisible());
		}
		finally { si2["time_activating"] = old; }
	}

	[Fact]
	public void DeepLinksLaunchAnActivityAndOpenThePaywall()
	{
		KidsModeController home = Home();
		DeepLinkMgr.GetInstance().SetDeeplink("lk://open?action=launch_activity&activity_id=trace_a");
		Engine.Pause(true);
		Engine.Pause(false);
		Assert.True(Until(() => Shown(home.interactableMode) && home.GetCurrentActivity() == Act("trace_a")));
		// The link must be used up after the resume, so it cannot fire again.
		Assert.False(DeepLinkMgr.GetInstance().HasDeeplink());
		DeepLinkMgr.GetInstance().SetDeeplink("lk://open?action=paywall&product=monthly");
		Engine.Pause(true);
		Engine.Pause(false);
		Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<SubscriptionController>() != null, 100));
	}
}
