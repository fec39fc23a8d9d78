using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartupTests
{
	/// <summary>
	/// The current event count, used as the start index for Posted.
	/// </summary>
	static int Mark() { return Host.Server.Events.Count; }
	static bool Posted(int from, string name) { lock (Host.Server.Events) return Host.Server.Events.Skip(from).Any(e => e.Contains("\"name\":\"" + name + "\"")); }
	/// <summary>
	/// The path is matched by prefix, so a request with a query string still counts.
	/// </summary>
	static bool Requested(int from, string method, string path) { return Host.Server.Requests.Skip(from).Any(r => r.Method == method && r.Path.StartsWith(path)); }

	[Fact]
	public void NewInstallReachesOnboarding()
	{
		string data = TestApp.NewDataPath();
		// false leaves loading the first scene to the test, so the counts can be taken before
		// startup sends anything.
		TestApp.Start(data, false);
		int events = Mark(), requests = Host.Server.Requests.Count;
		SceneManager.LoadScene(Host.FirstScene);
		Assert.True(TestApp.RunUntilScene("Onboarding"));
		Assert.True(Requested(requests, "GET", "/whoami"));
		Assert.True(Requested(requests, "GET", "/v1/configs/lk"));
		Assert.True(Requested(requests, "GET", "/v1/languages/en"));
		Assert.False(Requested(requests, "POST", "/v1/renovate_session"));   // no session cookie yet
		// Either the expected config file or any file starting with config anywhere under the data
		// path counts as the cached config.
		Assert.True(File.Exists(Path.Combine(data, "Config", "config")) || Directory.GetFiles(data, "config*", SearchOption.AllDirectories).Length > 0);
		Assert.True(File.Exists(Path.Combine(data, "Localization", "en")));
		// Only waits for the session start; the next line asserts both events.
		Engine.RunUntil(() => Posted(events, "session_start"), 200);
		Assert.True(Posted(events, "app_open") && Posted(events, "session_start"));
	}

	/// <summary>The server's data is copied beside a build that references the example, as ServerData (where the server looks first, outside the checkout too).</summary>
	[Fact]
	public void ServerDataBesideTheBuildServesTheConfig()
	{
		// A separate server on the data copied beside the test assembly, stopped right after its
		// one request.
		BackendServer server = BackendServer.Start(Path.Combine(AppContext.BaseDirectory, "ServerData"));
		string config = new System.Net.Http.HttpClient().GetStringAsync(server.Domain + "/v1/configs/lk").Result;
		server.Stop();
		Assert.Contains("\"topics\"", config);
	}

	[Fact]
	public void ReturningUserGoesHomeAndAChildlessOneGetsTheAnonymousChild()
	{
		ServerUser user = TestApp.StartReturningUser(loadFirstScene: false);
		int requests = Host.Server.Requests.Count;
		SceneManager.LoadScene(Host.FirstScene);
		Assert.True(TestApp.RunUntilScene(AppController.KIDS_HOME_SCENE));
		Assert.True(Requested(requests, "POST", "/v1/renovate_session"));
		Assert.Equal(user.Id, RalrezoManager.User().id);

		user = TestApp.StartReturningUser(loadFirstScene: false);
		// With the children cleared before launch, startup must create the anonymous child on the
		// server, leaving exactly one.
		user.Children.Clear();
		SceneManager.LoadScene(Host.FirstScene);
		Assert.True(TestApp.RunUntilScene(AppController.KIDS_HOME_SCENE));
		Assert.Single(user.Children);
		Assert.True(RalrezoManager.User().hasChildren());
	}

	[Fact]
	public void OfflineStartShowsThePopupUntilTheServerIsBack()
	{
		try
		{
			TestApp.Start(null, false);
			Host.Server.Unavailable = true;
			SceneManager.LoadScene(Host.FirstScene);
			Engine.Frame();
			OfflineModeController popup = OfflineModeController.GetInstance();
			Assert.True(Engine.RunUntil(() => popup.IsShown, 1500));
			// For 100 frames the app must not reach onboarding while the server is down.
			Assert.False(TestApp.RunUntilScene("Onboarding", 100));
			Host.Server.Unavailable = false;
			// Retrying after the server is back lets startup go on to onboarding.
			popup.RetryClick();
			Assert.True(TestApp.RunUntilScene("Onboarding"));
		}
		finally { Host.Server.Unavailable = false; }
	}

	[Fact]
	public void OfflineStartOfASubscriberGoesHome()
	{
		string data = TestApp.NewDataPath();
		// The first, online launch stores the subscription on this data path.
		ServerUser user = TestApp.StartReturningUser(data, false);
		user.Customer = true;
		user.SubscriptionExpiration = DateTime.UtcNow.AddDays(30);
		SceneManager.LoadScene(Host.FirstScene);
		Assert.True(TestApp.RunUntilScene(AppController.KIDS_HOME_SCENE));
		try
		{
			Host.Server.Unavailable = true;
			// A restart on the same data while the server is down; the stored subscription still
			// leads to the kids' home.
			TestApp.Start(data);
			Assert.True(TestApp.RunUntilScene(AppController.KIDS_HOME_SCENE));
			Assert.False(NetworkMgr.GetInstance().HasInternetConnection());
			Assert.True(RalrezoManager.User().Subscribed);
			// the periodic check finds the server again
			Host.Server.Unavailable = false;
			// Up to 2400 frames for the periodic check to see the server again.
			Assert.True(Engine.RunUntil(() => NetworkMgr.GetInstance().HasInternetConnection(), 2400));
		}
		finally { Host.Server.Unavailable = false; }
	}

	[Fact]
	public void ForcedUpdateShowsTheUpdateCanvasAndLoadsNoScene()
	{
		System.Text.Json.Nodes.JsonObject min = (System.Text.Json.Nodes.JsonObject)Host.Server.Config["minimunVersion"];
		string old = (string)min["version"];
		try
		{
			// A minimum of 99.0 lies above the installed version, so startup shows the update
			// canvas and loads no further scene.
			min["version"] = "99.0";
			TestApp.Start();
			Engine.Frame();
			StartupManager startup = UnityEngine.Object.FindObjectOfType<StartupManager>();
			Assert.False(startup.downloadVersionCanvas.activeSelf);
			Assert.True(Engine.RunUntil(() => startup.downloadVersionCanvas.activeSelf, 1500));
			Engine.RunFrames(100);
			// After 100 more frames, only the first scene has been loaded.
			Assert.Equal(new[] { Host.FirstScene }, Host.LoadedScenes);
			startup.DownloadNewVersionClick();
			Assert.Contains(Engine.OpenedUrls, u => u.EndsWith("/store/android"));
			// a minimum version with more parts than the installed one: the missing parts count as zero
			min["version"] = Engine.Version + ".0";
			TestApp.Start(null, false);
			SceneManager.LoadScene(Host.FirstScene);
			Assert.True(TestApp.RunUntilScene("Onboarding"));
		}
		finally { min["version"] = old; }
	}

	[Fact]
	public void PauseAndResumeStopAndRestoreTheSessionAndALongPauseRenewsIt()
	{
		TestApp.StartReturningUser();
		Assert.True(TestApp.RunUntilScene(AppController.KIDS_HOME_SCENE));
		int events = Mark(), requests = Host.Server.Requests.Count;
		Engine.Pause(true);
		Engine.Pause(false);
		// A short pause stops the session and the resume restores it.
		Assert.True(Engine.RunUntil(() => Posted(events, "session_stop") && Posted(events, "session_restore"), 300));

		string session = RalrezoManager.User().sessionID;
		Engine.Pause(true);
		// The private timeInactiveApp is backdated six minutes, in ticks, so the resume counts as
		// a long pause and the session is renewed.
		typeof(RalrezoManager).GetField("timeInactiveApp", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(RalrezoManager.GetInstance(), DateTime.UtcNow.AddMinutes(-6).Ticks);
		Engine.Pause(false);
		Assert.True(Engine.RunUntil(() => Requested(requests, "POST", "/v1/renovate_session") && RalrezoManager.User().sessionID != session, 300));
		// Renewing the session leaves the kids' home active.
		Assert.Equal(AppController.KIDS_HOME_SCENE, SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void EventsPostInBatchesAndAreKeptOnDiskWhileTheServerIsDown()
	{
		string data = TestApp.NewDataPath();
		TestApp.StartReturningUser(data);
		Assert.True(TestApp.RunUntilScene(AppController.KIDS_HOME_SCENE));
		// Sixty frames first, so startup traffic settles before the counts are taken.
		Engine.RunFrames(60);
		int events = Mark(), posts = Host.Server.Requests.Count(r => r.Path == "/v1/events");
		for (int i = 0; i < 3; i++) Belsadex.Bravetor.Analytics.Events.SendEvent("batch_test_" + i);
		Assert.True(Engine.RunUntil(() => Posted(events, "batch_test_2"), 100));
		// The three events arrived in exactly one POST to /v1/events.
		Assert.Equal(posts + 1, Host.Server.Requests.Count(r => r.Path == "/v1/events"));

		try
		{
			Host.Server.Unavailable = true;
			Belsadex.Bravetor.Analytics.Events.SendEvent("offline_test");
			string dir = Path.Combine(data, "events");
			// While the server is down the event is written to a file under the data path's events
			// folder.
			Assert.True(Engine.RunUntil(() => Directory.GetFiles(dir).Any(f => File.ReadAllText(f).Contains("offline_test")), 300));
		}
		finally { Host.Server.Unavailable = false; }
		Belsadex.Bravetor.Analytics.Events.SendEvent("online_again");
		// Once the server is back, a new event is sent and the stored one arrives as well.
		Assert.True(Engine.RunUntil(() => Posted(events, "offline_test"), 300));
	}

	[Fact]
	public void TextsComeFromTheServerAndExperimentsFollowTheCohort()
	{
		TestApp.Start(null, false);
		AutomatizerConfigManager.data.cohortTestEnable = true;
		AutomatizerConfigManager.data.cohortTestName = "A";
		SceneManager.LoadScene(Host.FirstScene);
		Assert.True(TestApp.RunUntilScene("Onboarding"));
		// The text comes from the server's language file.
		Assert.Equal("Please enter a name", Localization.GetText("onBoarding.nameInputErrorEmpty"));
		Assert.Equal("A", RalrezoManager.User().cohort);
		Assert.True(ExperimentMgr.GetInstance().inExperiment("EID243"));    // cohorts A, B
		Assert.False(ExperimentMgr.GetInstance().inExperiment("EID261"));   // cohorts C, D
	}

	[Fact]
	public void DeepLinksPushFacebookUXCamAndTimersRunThroughTheirStandIns()
	{
		TestApp.StartReturningUser();
		Assert.True(TestApp.RunUntilScene(AppController.KIDS_HOME_SCENE));
		int events = Mark();

		Assert.False(DeepLinkMgr.GetInstance().HasDeeplink());   // the device's query is blank
		DeepLinkMgr.GetInstance().SetDeeplink("bravetor://open?activity=video_abc");
		bool checkedLink = false;
		DeepLinkMgr.GetInstance().CheckDeeplink(() => checkedLink = true);
		DeepLinkMgr.GetInstance().OpenDeeplink();
		// The check callback ran for the link that was set.
		Assert.True(checkedLink);

		PushNotificationsMgr.GetInstance().OnPush(new System.Collections.Generic.Dictionary<string, object>());
		// A push with an empty payload is tagged with the default source.
		Assert.Equal("Push Notification", PushNotificationsMgr.GetInstance().sourcePushNotification);

		Assert.True(FBManager.isInitialized());
		Assert.False(FBManager.isLogged());
		Assert.Equal(string.Empty, FBManager.getAuthToken());

		UXCamMgr.GetInstance().SendEvent("tag", null);   // no appKey in the config: UXCam stays off

		int fired = 0;
		TimeMgr.GetInstance().AddTimer(2f, () => fired++);
		// The 2 s timer must fire within 90 frames; 30 more frames confirm it fired only once.
		Assert.True(Engine.RunUntil(() => fired > 0, 90));
		Engine.RunFrames(30);
		Assert.Equal(1, fired);
		Assert.True(Engine.RunUntil(() => Posted(events, "push_open"), 200));
	}

	[Fact]
	public void DebugPanelClosesItselfUnlessShowDebugModeIsSet()
	{
		TestApp.Start();
		Assert.False(DebugMode.showDebugMode);
		DebugMode panel = Engine.Build<DebugMode>();
		// Compared with == so Unity's equality counts a panel destroyed while being built as null.
		Assert.True(panel == null);
		Assert.Null(DebugMode.instance);
	}
}
