// Stand-in for UnityEngine.Object: names, instance ids, destruction at the end of the frame, Instantiate, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Gives each object an instance id and makes a destroyed object compare equal to null and
	/// convert to false. Destruction, cloning and searches are passed to the engine.
	/// </summary>
	public class Object
	{
		static int s_nextId;
		internal int m_InstanceID = ++s_nextId;
		internal bool m_Destroyed;
		internal bool m_DestroyQueued;
		string m_Name = "";

		public HideFlags hideFlags { get; set; }

		public string name
		{
			get { Component c = this as Component; if (c != null && (object)c.m_GameObject != null) return c.m_GameObject.m_Name; return m_Name; }
			set { Component c = this as Component; if (c != null && (object)c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
		}

		public int GetInstanceID() { return m_InstanceID; }
		public override int GetHashCode() { return m_InstanceID; }
		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return CompareBaseObjects(this, other as Object);
		}
		public override string ToString() { return (m_Destroyed ? "null" : name) + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }
		static bool CompareBaseObjects(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an && bn) return true;
			if (an || bn) return false;
			return ReferenceEquals(a, b);
		}
		public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
		public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		internal Object CloneRaw()
		{
			Object o = (Object)MemberwiseClone();
			o.m_InstanceID = ++s_nextId;
			o.m_Destroyed = false;
			o.m_DestroyQueued = false;
			return o;
		}

		// ---- destruction ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (t > 0f) Engine.ScheduleDestroy(obj, Time.timeAsDouble + t);
			else Engine.QueueDestroy(obj);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored here, whereas Unity refuses to destroy an asset unless
		/// it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			Engine.DestroyNow(obj);
		}
		public static void DestroyObject(Object obj) { Destroy(obj); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).gameObject;
			if (IsNull(go)) return;
			Transform root = go.transform.root;
			root.gameObject.SetSceneRecursive(Engine.DontDestroyScene);
		}

		// ---- Instantiate ----
		public static Object Instantiate(Object original) { return Engine.Clone(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return Engine.Clone(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Engine.Clone(original, parent, instantiateInWorldSpace, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, null, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Engine.Clone(original, parent, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Clone(original, parent, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Engine.Clone(original, parent, worldPositionStays, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Engine.Clone(original, parent, true, position, rotation); }

		// ---- Find ----
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindObjects(type, false)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.FindObjects(typeof(T), false)) list.Add((T)o);
			return list.ToArray();
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			return new List<Object>(Engine.FindObjects(type, false)).ToArray();
		}
	}
}
