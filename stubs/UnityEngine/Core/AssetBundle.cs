// Stand-in for UnityEngine.AssetBundle and Caching: the stand-in bundle format is a plain zip of named entries; a GameObject entry named like a key of Engine.Prefabs is that prefab, a ScriptableObject entry holds its fields as JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> m_Entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

		AssetBundle() { }

		public static AssetBundle LoadFromMemory(byte[] binary) { return LoadFromMemory(binary, 0); }
		/// <summary>
		/// The crc argument is ignored here, whereas Unity refuses a bundle whose data does not
		/// match a nonzero crc.
		/// </summary>
		public static AssetBundle LoadFromMemory(byte[] binary, uint crc)
		{
			if (binary == null) return null;
			try
			{
				AssetBundle b = new AssetBundle();
				using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
					foreach (ZipArchiveEntry e in zip.Entries)
					{
						if (e.FullName.EndsWith("/")) continue;
						using (Stream s = e.Open()) using (MemoryStream m = new MemoryStream()) { s.CopyTo(m); b.m_Entries[e.FullName] = m.ToArray(); }
					}
				return b;
			}
			catch (InvalidDataException) { Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'."); return null; }
		}
		public static AssetBundle LoadFromFile(string path) { return LoadFromFile(path, 0); }
		public static AssetBundle LoadFromFile(string path, uint crc)
		{
			if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
			AssetBundle b = LoadFromMemory(File.ReadAllBytes(path));
			if (b != null) b.name = Path.GetFileName(path);
			return b;
		}
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return Later(new AssetBundleCreateRequest { m_Bundle = LoadFromMemory(binary) }); }
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc) { return LoadFromMemoryAsync(binary); }
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return Later(new AssetBundleCreateRequest { m_Bundle = LoadFromFile(path) }); }
		public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc) { return LoadFromFileAsync(path); }
		/// <summary>
		/// The load itself has already run synchronously before the request is built, and only
		/// completion waits for Engine.RunOnMainThread, whereas Unity loads in the background.
		/// </summary>
		static T Later<T>(T op) where T : AsyncOperation { Engine.RunOnMainThread(op.Complete); return op; }

		string Resolve(string name)
		{
			if (name == null) return null;
			if (m_Entries.ContainsKey(name)) return name;
			foreach (string k in m_Entries.Keys)
				if (string.Equals(Path.GetFileName(k), name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileNameWithoutExtension(k), name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.ChangeExtension(k, null), name, StringComparison.OrdinalIgnoreCase)) return k;
			return null;
		}

		public bool Contains(string name) { return Resolve(name) != null; }
		public string[] GetAllAssetNames()
		{
			List<string> l = new List<string>();
			foreach (string k in m_Entries.Keys) if (!k.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)) l.Add(k.ToLowerInvariant());
			return l.ToArray();
		}
		public string[] GetAllScenePaths()
		{
			List<string> l = new List<string>();
			foreach (string k in m_Entries.Keys) if (k.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)) l.Add(k);
			return l.ToArray();
		}
		public Object mainAsset { get { return null; } }
		public bool isStreamedSceneAssetBundle { get { return GetAllScenePaths().Length > 0; } }

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
		public Object LoadAsset(string name, Type type)
		{
			if (m_Destroyed) return null;
			string key = Resolve(name);
			if (key == null) return null;
			// An untyped load gives a TextAsset of the entry's bytes here, whereas Unity returns
			// the asset as its own type.
			if (type == null || type == typeof(Object)) type = typeof(TextAsset);
			string cacheKey = type.FullName + "|" + key;
			Object o;
			if (m_Loaded.TryGetValue(cacheKey, out o)) return o;
			string shortName = Path.GetFileNameWithoutExtension(key), prefab = Prefab(key);
			if (type == typeof(TextAsset)) o = new TextAsset(shortName, m_Entries[key]);
			else if (prefab != null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))) o = Resources.Load(prefab, type);
			else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) o = ReadScriptableObject(type, shortName, key);
			else o = Resources.Placeholder(type, shortName);
			if (o != null) m_Loaded[cacheKey] = o;
			return o;
		}

		// The prefab key an entry stands for: its name, or its path, without the extension.
		static string Prefab(string key)
		{
			if (Engine.Prefabs == null) return null;
			if (Engine.Prefabs.ContainsKey(Path.GetFileNameWithoutExtension(key))) return Path.GetFileNameWithoutExtension(key);
			return Engine.Prefabs.ContainsKey(Path.ChangeExtension(key, null)) ? Path.ChangeExtension(key, null) : null;
		}

		// A ScriptableObject entry: its serialized fields from the entry's JSON; a field that holds another asset names that entry of this bundle.
		ScriptableObject ReadScriptableObject(Type type, string name, string key)
		{
			ScriptableObject so = ScriptableObject.CreateInstance(type);
			so.name = name;
			string json = Resources.DecodeText(m_Entries[key]);
			if (json.Trim().Length == 0) return so;
			JsonUtility.FromJsonOverwrite(json, so);
			using (JsonDocument doc = JsonDocument.Parse(json))
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					JsonElement v;
					if (!typeof(Object).IsAssignableFrom(f.FieldType) || !doc.RootElement.TryGetProperty(f.Name, out v) || v.ValueKind != JsonValueKind.String) continue;
					string entry = v.GetString();
					f.SetValue(so, LoadAsset(entry, f.FieldType == typeof(Object) && Prefab(entry) != null ? typeof(GameObject) : f.FieldType));
				}
			return so;
		}

		public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { return Later(new AssetBundleRequest { m_Asset = LoadAsset(name, type) }); }
		public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
		public T[] LoadAllAssets<T>() where T : Object
		{
			List<T> l = new List<T>();
			foreach (Object o in LoadAllAssets(typeof(T))) l.Add((T)o);
			return l.ToArray();
		}
		public Object[] LoadAllAssets(Type type)
		{
			List<Object> l = new List<Object>();
			foreach (string k in new List<string>(m_Entries.Keys)) { Object o = LoadAsset(k, type); if (o != null) l.Add(o); }
			return l.ToArray();
		}
		public AssetBundleRequest LoadAllAssetsAsync() { return Later(new AssetBundleRequest { m_All = LoadAllAssets() }); }

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object o in m_Loaded.Values) o.m_Destroyed = true;
			m_Loaded.Clear();
			m_Destroyed = true;
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_Bundle;
		public AssetBundle assetBundle { get { return m_Bundle; } }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal Object m_Asset;
		internal Object[] m_All;
		public Object asset { get { return m_Asset ?? (m_All != null && m_All.Length > 0 ? m_All[0] : null); } }
		public Object[] allAssets { get { return m_All ?? (m_Asset == null ? new Object[0] : new[] { m_Asset }); } }
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
		public static bool compressionEnabled { get; set; }
		/// <summary>
		/// Nothing is cleared here, and IsVersionCached is always false, so no bundle ever counts
		/// as cached, unlike Unity's cache on disk.
		/// </summary>
		public static bool ClearCache() { return true; }
		public static bool CleanCache() { return true; }
		public static bool IsVersionCached(string url, int version) { return false; }
	}
}
