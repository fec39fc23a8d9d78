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
}
