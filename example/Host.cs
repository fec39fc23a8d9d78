using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The Unity player's part: starts the server stand-in, points the app's settings at it, and holds the
/// scene and prefab tables that put the app's components in place when the code loads them by name.
/// </summary>
public static class Host
{
	public const string FirstScene = "logoScene";

	// Scene name -> its objects, each "ObjectName: Component, Component" (types of the app, built in order).
	public static readonly Dictionary<string, string[]> Scenes = new Dictionary<string, string[]>
	{
		{ "logoScene", new[] { "RalrezoManager: RalrezoManager, RalrezoIAP", "SplashScreenMgr: SplashScreenMgr", "OfflineModeController: OfflineModeController", "SplashVideo: VideoController, SplashVideo", "StartupManager: StartupManager" } },
	};

	// Resources path -> the app's component types of that prefab.
	public static readonly Dictionary<string, string[]> Prefabs = new Dictionary<string, string[]>
	{
	};

	public static BackendServer Server;
	public static readonly List<string> LoadedScenes = new List<string>();

	/// <summary>Starts the server stand-in (once a process) and a fresh engine whose persistent data lives in dataPath.</summary>
	public static BackendServer Start(string dataPath, bool loadFirstScene = true)
	{
		if (Server == null) Server = BackendServer.Start();
		Engine.Reset();
		ResetApp();
		Config.RalrezoApiDomain = Server.Domain;
		Directory.CreateDirectory(dataPath);
		Engine.PersistentDataPath = dataPath;
		Engine.Platform = RuntimePlatform.Android;
		Config.platform = Config.Platform.Google;
		Engine.Prefabs = Prefabs.ToDictionary(p => p.Key, p => p.Value.Select(FindType).Where(t => t != null).ToArray());
		Engine.SceneBuilder = BuildScene;
		LoadedScenes.Clear();
		SceneManager.sceneLoaded += (scene, mode) => { LoadedScenes.Add(scene.name); Console.WriteLine("scene loaded: " + scene.name); };
		if (loadFirstScene) SceneManager.LoadScene(FirstScene);
		return Server;
	}

	/// <summary>A new launch of the app in this process: its static state goes back to how a fresh start finds it.</summary>
	static void ResetApp()
	{
		foreach (Type t in typeof(Config).Assembly.GetTypes())
		{
			if (t.IsGenericTypeDefinition) continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			if (t.TypeInitializer != null) t.TypeInitializer.Invoke(null, null);
		}
	}

	public static bool BuildScene(string name)
	{
		string[] objects;
		if (!Scenes.TryGetValue(name, out objects)) return false;
		foreach (string entry in objects)
		{
			string[] parts = entry.Split(':');
			Component first = null;
			foreach (Type t in parts[1].Split(',').Select(s => FindType(s.Trim())).Where(t => t != null))
			{
				if (first == null) first = Engine.Build(t, parts[0]);
				else first.gameObject.AddComponent(t);
			}
		}
		return true;
	}

	static Type FindType(string name)
	{
		Type t = typeof(Config).Assembly.GetType(name);
		if (t == null) Console.WriteLine("host: no type " + name + " in the build");
		return t;
	}
}
