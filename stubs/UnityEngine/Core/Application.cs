// Stand-in for UnityEngine.Application: paths, platform and version from Engine's settings; OpenURL and Quit recorded.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;
		public static event Action quitting;
		public static event Action<bool> focusChanged;

		static int s_TargetFrameRate = -1;

		internal static void ResetState()
		{
			s_TargetFrameRate = -1;
			logMessageReceived = null;
			logMessageReceivedThreaded = null;
			quitting = null;
			focusChanged = null;
			runInBackground = false;
		}
		internal static void RaiseLog(string message, string stack, LogType type)
		{
			LogCallback h = logMessageReceived;
			if (h != null) h(message, stack, type);
			h = logMessageReceivedThreaded;
			if (h != null) h(message, stack, type);
		}

		public static string persistentDataPath
		{
			get
			{
				string p = Engine.PersistentDataPath;
				if (!string.IsNullOrEmpty(p) && !Directory.Exists(p)) Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string temporaryCachePath
		{
			get { string p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; }
		}
		public static string streamingAssetsPath { get { return Engine.StreamingAssetsPath; } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static RuntimePlatform platform { get { return Engine.Platform; } }
		public static bool isEditor
		{
			get { return Engine.Platform == RuntimePlatform.WindowsEditor || Engine.Platform == RuntimePlatform.OSXEditor || Engine.Platform == RuntimePlatform.LinuxEditor; }
		}
		public static bool isMobilePlatform { get { return Engine.Platform == RuntimePlatform.Android || Engine.Platform == RuntimePlatform.IPhonePlayer; } }
		public static bool isPlaying { get { return true; } }
		public static bool isFocused { get { return true; } }
		public static string version { get { return Engine.Version; } }
		/// <summary>
		/// These values are fixed here, whereas Unity reports the ones set in the project's Player
		/// Settings.
		/// </summary>
		public static string unityVersion { get { return "2017.4.0f1"; } }
		public static string identifier { get { return "com.example.app"; } }
		public static string bundleIdentifier { get { return identifier; } }
		public static string productName { get { return "App"; } }
		public static string companyName { get { return "Company"; } }
		/// <summary>
		/// This is always English here, whereas Unity reports the operating system's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get { return Engine.Reachability; } }
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get { return s_TargetFrameRate; } set { s_TargetFrameRate = value; } }

		public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); }
		public static void Quit() { Quit(0); }
		/// <summary>
		/// The exit code is ignored and the process keeps running: only the flag,
		/// Engine.BroadcastQuit and the quitting event happen here, whereas Unity ends the player.
		/// </summary>
		public static void Quit(int exitCode)
		{
			if (Engine.QuitRequested) return;
			Engine.QuitRequested = true;
			Engine.BroadcastQuit();
			Action q = quitting;
			if (q != null) q();
		}
	}
}
