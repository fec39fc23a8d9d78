// Stand-in for UnityEngine.GameObject: components, activation, tags, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Tracks a game object's components, active flag, tag, layer and scene, and walks the
	/// Transform parent and child links for activation, component searches, messages and Find. The
	/// constructor adds a Transform or RectTransform first and then the requested components. An
	/// asset object is never registered and never counts as active in the hierarchy.
	/// </summary>
	public sealed class GameObject : Object
	{
		[ThreadStatic] internal static GameObject s_Constructing;

		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_IsAsset;          // a prefab template or bundle placeholder: never active in the world
		internal SceneData m_Scene;
		string m_Tag = "Untagged";

		/// <summary>
		/// Any int is stored here, whereas Unity logs an error and rejects a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Scene = Engine.SceneForNewObjects;
			if (Engine.CreatingAsset) m_IsAsset = true;
			bool rect = false;
			if (components != null) foreach (Type t in components) if (t == typeof(RectTransform) || Engine.RequiresRect(t)) rect = true;
			m_Transform = (Transform)CreateComponent(rect ? typeof(RectTransform) : typeof(Transform));
			if (!m_IsAsset) Engine.RegisterGameObject(this);
			if (components != null)
				foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		internal Component CreateComponent(Type type)
		{
			GameObject prev = s_Constructing;
			s_Constructing = this;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { throw e.InnerException ?? e; }
			finally { s_Constructing = prev; }
			c.m_GameObject = this;
			m_Components.Add(c);
			return c;
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public Scene scene { get { return new Scene(m_Scene); } }

		/// <summary>
		/// Any non-empty string is accepted as a tag, and null or empty becomes Untagged, whereas
		/// Unity raises an error when a tag that is not defined in the tag manager is set.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
		/// <summary>
		/// A tag that is not defined just compares false here, whereas Unity reports an error for
		/// it.
		/// </summary>
		public bool CompareTag(string tag) { return m_Tag == tag; }

		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || m_IsAsset || !m_ActiveSelf) return false;
				Transform p = m_Transform.m_Parent;
				return (object)p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			Engine.ActivationChanged(this, was);
		}
		public void SetActiveRecursively(bool state) { SetActive(state); foreach (Transform t in transform) t.gameObject.SetActiveRecursively(state); }

		internal void SetSceneRecursive(SceneData scene)
		{
			m_Scene = scene;
			foreach (Transform c in m_Transform.m_Children) c.gameObject.SetSceneRecursive(scene);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (m_Destroyed) return null;
			if (componentType == typeof(Transform)) return m_Transform;
			if (componentType == typeof(RectTransform)) { Engine.EnsureRect(this); return m_Transform; }
			if (componentType.IsAbstract) { Debug.LogError("Cannot add component of abstract type " + componentType.Name); return null; }
			foreach (Type req in Engine.RequiredComponents(componentType))
				if (req == typeof(RectTransform)) Engine.EnsureRect(this);
				else if (GetComponent(req) == null && !req.IsAbstract) AddComponent(req);
			Component c = CreateComponent(componentType);
			Engine.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { Component c = GetComponent(typeof(T)); return c == null ? default(T) : (T)(object)c; }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components) if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public T[] GetComponents<T>() { List<T> l = new List<T>(); GetComponents(l); return l.ToArray(); }
		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_Components) if (!c.m_Destroyed && c is T) results.Add((T)(object)c);
		}
		public Component[] GetComponents(Type type)
		{
			List<Component> l = new List<Component>();
			foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) l.Add(c);
			return l.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { Component c = GetComponentInChildren(typeof(T), includeInactive); return c == null ? default(T) : (T)(object)c; }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy && !m_IsAsset) return null;
			if (!includeInactive && m_IsAsset && !m_ActiveSelf) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform t in m_Transform.m_Children)
			{
				c = t.gameObject.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { List<T> l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			List<Component> l = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, l);
			foreach (Component c in l) results.Add((T)(object)c);
		}
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> l = new List<Component>();
			CollectInChildren(type, includeInactive, l);
			return l.ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> l)
		{
			if (!includeInactive && !(m_IsAsset ? m_ActiveSelf : activeInHierarchy)) return;
			foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) l.Add(c);
			foreach (Transform t in m_Transform.m_Children) t.gameObject.CollectInChildren(type, includeInactive, l);
		}

		public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
		public T GetComponentInParent<T>(bool includeInactive) { Component c = GetComponentInParent(typeof(T), includeInactive); return c == null ? default(T) : (T)(object)c; }
		public Component GetComponentInParent(Type type) { return GetComponentInParent(type, false); }
		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				GameObject go = t.gameObject;
				if (!includeInactive && !go.activeInHierarchy && !go.m_IsAsset) continue;
				Component c = go.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> l = new List<T>();
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				GameObject go = t.gameObject;
				if (!includeInactive && !go.activeInHierarchy && !go.m_IsAsset) continue;
				foreach (Component c in go.m_Components) if (!c.m_Destroyed && c is T) l.Add((T)(object)c);
			}
			return l.ToArray();
		}

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Engine.Deliver(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool Broadcast(string methodName, object parameter)
		{
			if (!activeInHierarchy) return false;
			bool r = Engine.Deliver(this, methodName, parameter);
			foreach (Transform t in m_Transform.m_Children.ToArray()) r |= t.gameObject.Broadcast(methodName, parameter);
			return r;
		}
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool r = false;
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent) r |= Engine.Deliver(t.gameObject, methodName, value);
			if (!r && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- find ----
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in Engine.LiveGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (go.name != parts[parts.Length - 1]) continue;
				Transform t = go.transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0; i--)
				{
					t = t.m_Parent;
					if ((object)t == null || t.name != parts[i]) { ok = false; break; }
				}
				if (ok && rooted && (object)t.m_Parent != null) ok = false;
				if (ok) return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// A tag that is not defined gives null here, whereas Unity throws a UnityException for it.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.LiveGameObjects()) if (go.activeInHierarchy && go.m_Tag == tag) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> l = new List<GameObject>();
			foreach (GameObject go in Engine.LiveGameObjects()) if (go.activeInHierarchy && go.m_Tag == tag) l.Add(go);
			return l.ToArray();
		}

	}
}
