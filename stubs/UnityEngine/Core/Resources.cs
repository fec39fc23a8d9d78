// Stand-in for UnityEngine.Resources and TextAsset: text files from Engine.ResourcesFolder, prefabs from Engine.Prefabs, ScriptableObjects from JSON data files, other assets blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] m_Bytes;
		internal string m_Text;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Text = text ?? ""; }
		internal TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes; }
		public string text
		{
			get
			{
				if (m_Text == null) m_Text = m_Bytes == null ? "" : Resources.DecodeText(m_Bytes);
				return m_Text;
			}
		}
		public byte[] bytes { get { return m_Bytes ?? Encoding.UTF8.GetBytes(m_Text ?? ""); } }
		public long dataSize { get { return bytes.LongLength; } }
		public override string ToString() { return text; }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		internal static void ClearCache() { s_Cache.Clear(); }

		internal static string DecodeText(byte[] b)
		{
			if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) return Encoding.UTF8.GetString(b, 3, b.Length - 3);
			return Encoding.UTF8.GetString(b);
		}

		/// A blank placeholder asset of the given type, named after `name`.
		internal static Object Placeholder(Type type, string name)
		{
			if (type == typeof(GameObject)) return Engine.Placeholder(name);
			if (type == typeof(TextAsset)) return new TextAsset("") { name = name };
			if (type.IsAbstract || typeof(Component).IsAssignableFrom(type)) return null;
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		static string FindFile(string path)
		{
			string folder = Engine.ResourcesFolder;
			if (string.IsNullOrEmpty(folder)) return null;
			string full = Path.Combine(folder, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string file = Path.GetFileName(full);
			foreach (string f in Directory.GetFiles(dir))
			{
				if (f.EndsWith(".meta")) continue;
				if (Path.GetFileNameWithoutExtension(f) == file || Path.GetFileName(f) == file) return f;
			}
			return null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			Type type = systemTypeInstance ?? typeof(Object);
			string key = type.FullName + "|" + path;
			Object cached;
			if (s_Cache.TryGetValue(key, out cached) && cached != null) return cached;
			Object r = LoadUncached(path, type);
			if (r != null) s_Cache[key] = r;
			return r;
		}

		static Object LoadUncached(string path, Type type)
		{
			Type[] types;
			bool wantPrefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object);
			if (wantPrefab && Engine.Prefabs != null && Engine.Prefabs.TryGetValue(path, out types))
			{
				if (type == typeof(GameObject) || type == typeof(Object)) return Engine.BuildTemplate(path, types ?? new Type[0]);
				GameObject template = (GameObject)Load(path, typeof(GameObject));
				return template.GetComponent(type);
			}
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				string file = FindFile(path);
				if (file != null)
				{
					TextAsset t = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
					return t;
				}
				return null;
			}
			if (wantPrefab) return null;
			string assetName = path.Contains("/") ? path.Substring(path.LastIndexOf('/') + 1) : path;
			if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
			{
				// An asset of a ScriptableObject type: a new instance (Awake runs) with its serialized fields from the JSON data file, if any.
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				string file = FindFile(path);
				if (file != null) JsonUtility.FromJsonOverwrite(DecodeText(File.ReadAllBytes(file)), so);
				so.name = assetName;
				return so;
			}
			// A path with no matching asset still gives a new blank instance of the type here,
			// where Unity's Resources.Load returns null.
			return Placeholder(type, assetName);
		}

		/// <summary>
		/// Gives at most the one asset at the path itself, where Unity loads every asset in the
		/// folder the path names.
		/// </summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			T one = Load<T>(path);
			return one == null ? new T[0] : new[] { one };
		}
		public static Object[] LoadAll(string path) { Object one = Load(path); return one == null ? new Object[0] : new[] { one }; }

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		/// <summary>
		/// The asset is loaded at once, before this returns, and only completion waits for the main
		/// thread; Unity loads in the background.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest r = new ResourceRequest();
			r.m_Asset = Load(path, type);
			Engine.RunOnMainThread(r.Complete);
			return r;
		}

		/// <summary>
		/// Empty here, where Unity frees the asset; the asset also stays in the load cache.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			Engine.RunOnMainThread(op.Complete);
			return op;
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			List<T> l = new List<T>();
			foreach (Object o in FindObjectsOfTypeAll(typeof(T))) l.Add((T)o);
			return l.ToArray();
		}
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> l = new List<Object>(Engine.FindObjects(type, true));
			foreach (Object o in s_Cache.Values)
			{
				if (o == null) continue;
				if (type.IsInstanceOfType(o) && !l.Contains(o)) l.Add(o);
				GameObject go = o as GameObject;
				if ((object)go != null && typeof(Component).IsAssignableFrom(type))
					foreach (Component c in go.GetComponentsInChildren(type, true)) if (!l.Contains(c)) l.Add(c);
			}
			return l.ToArray();
		}
	}
}
