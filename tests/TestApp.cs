using System;
using System.IO;
using ServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the app as the example does, on a fresh data folder unless one is given.</summary>
public static class TestApp
{
	public static string NewDataPath() { return Path.Combine(Path.GetTempPath(), "bravetor-test-" + Guid.NewGuid().ToString("N")); }

	// A request's retry waits real time, while frames run on: tests retry at once.
	public static BackendServer Start(string dataPath = null, bool loadFirstScene = true) { BackendServer s = Host.Start(dataPath ?? NewDataPath(), loadFirstScene); RalrezoRequest.RetryDelayMs = 0; return s; }

	/// <summary>A returning user (signed up with a child, session cookie saved): the start goes straight to the home scene.</summary>
	public static ServerUser StartReturningUser(string dataPath = null, bool loadFirstScene = true) { ServerUser u = Host.StartReturningUser(dataPath ?? NewDataPath(), loadFirstScene); RalrezoRequest.RetryDelayMs = 0; return u; }

	public static bool RunUntilScene(string name, int maxFrames = 3000) { return Engine.RunUntil(() => SceneManager.GetActiveScene().name == name, maxFrames); }

	/// <summary>A launch started without its first scene, from that scene to the kids' home set up (the push-notification popup off).</summary>
	public static KidsModeController RunToKidsHome()
	{
		PlayerPrefs.SetString("showPushNotification", "False");
		SceneManager.LoadScene(Host.FirstScene);
		Assert.True(RunUntilScene(AppController.KIDS_HOME_SCENE));
		KidsModeController home = null;
		Assert.True(Engine.RunUntil(() => (home = UIMgr.GetInstance().GetController<KidsModeController>()) != null, 100));
		Engine.RunFrames(3);
		return home;
	}

	/// <summary>A returning user's start to the kids' home, the activity's tile selected and its preview tapped: through the loading screen (its bundles downloaded and loaded) into its scene. A locked one needs a subscriber.</summary>
	public static ActivityInterface EnterActivity(string id, bool subscriber = false)
	{
		ServerUser u = StartReturningUser(null, false);
		if (subscriber) { u.Customer = true; u.SubscriptionPlatform = "google"; u.SubscriptionExpiration = DateTime.UtcNow.AddDays(30); }
		KidsModeController home = RunToKidsHome();
		ActivityInterface activity = AppController.GetInstance().GetActivity(id);
		home.SelectActivity(activity);
		Assert.True(Engine.RunUntil(() => home.GetCurrentActivity() == activity, 300));
		home.actions.OnClickPreview();
		Assert.True(RunUntilScene("LoadingScreen", 100));
		Assert.True(Engine.RunUntil(() => { System.Threading.Thread.Sleep(2); return SceneManager.GetActiveScene().name == activity.SceneName; }, 1500));
		return activity;
	}
}
