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

	public static BackendServer Start(string dataPath = null, bool loadFirstScene = true) { return Host.Start(dataPath ?? NewDataPath(), loadFirstScene); }

	public static bool RunUntilScene(string name, int maxFrames = 3000) { return Engine.RunUntil(() => SceneManager.GetActiveScene().name == name, maxFrames); }
}
