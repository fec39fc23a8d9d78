// Stand-in for the SecPlayerPrefs plug-in (SecPlayerPrefs.SecurePlayerPrefs): values kept plainly in PlayerPrefs under their own key prefix.
using UnityEngine;

namespace SecPlayerPrefs
{
	public static class SecurePlayerPrefs
	{
		// Stand-in only: the prefix of the PlayerPrefs keys it writes.
		public const string StandIn_KeyPrefix = "SecurePlayerPrefs.";

		public static void SetString(string key, string value) { PlayerPrefs.SetString(StandIn_KeyPrefix + key, value); }
		public static string GetString(string key) { return PlayerPrefs.GetString(StandIn_KeyPrefix + key); }
		public static string GetString(string key, string defaultValue) { return PlayerPrefs.GetString(StandIn_KeyPrefix + key, defaultValue); }
		public static bool HasKey(string key) { return PlayerPrefs.HasKey(StandIn_KeyPrefix + key); }
		public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(StandIn_KeyPrefix + key); }
	}
}
