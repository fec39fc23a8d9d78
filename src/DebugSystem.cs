using System;
using UnityEngine;

/// <summary>
/// The app's log. Errors are also raised through OnLogError (Events.Logs sends them to analytics).
/// Until Init runs every message is written; after it, plain and warning messages are written only
/// in a development environment (Config.DevEnv) or the editor.
/// </summary>
public static class DebugSystem
{
	public static event Action<string, object> OnLogError;

	private static bool s_verbose = true;

	public static void Init()
	{
		s_verbose = Config.DevEnv() || Application.isEditor;
	}

	public static void Log(string message)
	{
		if (s_verbose)
			Debug.Log(message);
	}

	public static void LogWarning(string message)
	{
		if (s_verbose)
			Debug.LogWarning(message);
	}

	public static void LogError(string tag, string message)
	{
		Debug.LogError(tag + ": " + message);
		Action<string, object> handler = OnLogError;
		if (handler != null)
			handler(tag, message);
	}
}
