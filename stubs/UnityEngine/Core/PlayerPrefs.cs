// Stand-in for UnityEngine.PlayerPrefs: a JSON file under Application.persistentDataPath, read lazily, written on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Keeps each key as a type letter plus a value string in a JSON file under the persistent data
	/// path. The file is loaded lazily and reloaded when that path changes.
	/// </summary>
	public class PlayerPrefsException : Exception
	{
		public PlayerPrefsException(string error) : base(error) { }
	}

	public static class PlayerPrefs
	{
		public const string FileName = "PlayerPrefs.json";
		static Dictionary<string, string[]> s_Values;   // key -> { type ("i","f","s"), value }
		static string s_Path;
		static readonly object s_Lock = new object();

		/// Stand-in: the file the values are kept in.
		public static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

		internal static void ClearCache() { lock (s_Lock) { s_Values = null; s_Path = null; } }

		static Dictionary<string, string[]> Values
		{
			get
			{
				string path = FilePath;
				if (s_Values != null && s_Path == path) return s_Values;
				s_Path = path;
				s_Values = new Dictionary<string, string[]>();
				if (File.Exists(path))
				{
					try { s_Values = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path)) ?? new Dictionary<string, string[]>(); }
					catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
				}
				return s_Values;
			}
		}

		static void Set(string key, string type, string value)
		{
			// The file is rewritten on every change here, whereas Unity keeps changes in memory
			// until Save is called or the application quits.
			lock (s_Lock) { Values[key] = new[] { type, value }; Write(); }
		}
		static string Get(string key, string type)
		{
			lock (s_Lock)
			{
				string[] v;
				if (Values.TryGetValue(key, out v) && v != null && v.Length == 2 && v[0] == type) return v[1];
				return null;
			}
		}
		static void Write()
		{
			if (s_Values == null) return;
			Directory.CreateDirectory(Path.GetDirectoryName(s_Path));
			File.WriteAllText(s_Path, JsonSerializer.Serialize(s_Values));
		}

		public static void SetInt(string key, int value) { Set(key, "i", value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "f", value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "s", value ?? ""); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v = Get(key, "i");
			int r;
			return v != null && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out r) ? r : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			string v = Get(key, "f");
			float r;
			return v != null && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out r) ? r : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, "s") ?? defaultValue; }
		public static bool HasKey(string key) { lock (s_Lock) return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { lock (s_Lock) { if (Values.Remove(key)) Write(); } }
		public static void DeleteAll() { lock (s_Lock) { Values.Clear(); Write(); } }
		public static void Save() { lock (s_Lock) { Dictionary<string, string[]> v = Values; Write(); } }
	}
}
