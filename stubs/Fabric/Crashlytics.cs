// Stand-in for Fabric Crashlytics (Fabric.Crashlytics.Crashlytics): records each call and prints it to the log.
using System.Collections.Generic;
using System.Diagnostics;

namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		// Stand-in only: every call made, in order ("Log: ...", "RecordCustomException: name: reason", ...).
		public static readonly List<string> StandIn_Calls = new List<string>();

		static void Record(string call)
		{
			StandIn_Calls.Add(call);
			UnityEngine.Debug.Log("[Crashlytics] " + call);
		}

		public static void SetDebugMode(bool debugMode) { Record("SetDebugMode: " + debugMode); }
		/// <summary>
		/// Crashlytics keeps log lines for its next crash report; this only prints them.
		/// </summary>
		public static void Log(string message) { Record("Log: " + message); }
		/// <summary>
		/// Both overloads drop the stack trace Crashlytics would report.
		/// </summary>
		public static void RecordCustomException(string name, string reason, StackTrace stackTrace) { Record("RecordCustomException: " + name + ": " + reason); }
		public static void RecordCustomException(string name, string reason, string stackTraceString) { Record("RecordCustomException: " + name + ": " + reason); }
		public static void SetUserIdentifier(string identifier) { Record("SetUserIdentifier: " + identifier); }
		public static void SetUserEmail(string email) { Record("SetUserEmail: " + email); }
		public static void SetUserName(string name) { Record("SetUserName: " + name); }
		public static void SetKeyValue(string key, string value) { Record("SetKeyValue: " + key + "=" + value); }
	}
}
