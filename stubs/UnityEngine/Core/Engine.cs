// Stand-in only: the player loop and world registry that the example and the tests drive (no Unity counterpart).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		// ---- settings ----
		public static string PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin", "persistent");
		public static string ResourcesFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>
		/// Platform is a fixed setting here, Android by default, while Unity's Application.platform
		/// reports the platform the player actually runs on.
		/// </summary>
		public static RuntimePlatform Platform = RuntimePlatform.Android;
		/// <summary>
		/// Every frame advances time by this fixed step, so one frame is always one thirtieth of a
		/// second by default, while Unity's Time.deltaTime measures how long the previous frame
		/// really took.
		/// </summary>
		public static float FrameTime = 1f / 30f;
		public static Dictionary<string, Type[]> Prefabs = new Dictionary<string, Type[]>();
		public static Func<string, bool> SceneBuilder;
		// extra stand-in settings and records
		public static string StreamingAssetsPath = System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		/// <summary>
		/// A fixed string here, while Unity's Application.version returns the version set in the
		/// project's player settings.
		/// </summary>
		public static string Version = "1.0";
		/// <summary>
		/// Reachability is a plain setting that only changes when assigned, while Unity's
		/// Application.internetReachability reports the device's current network state.
		/// </summary>
		public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool AllowRemoteHosts = false;      // WWW/UnityWebRequest refuse every host but loopback unless set
		public static int NetworkWaitMs = 20;             // a frame waits up to this long (real time) while a request is in flight
		public static bool LogToConsole = true;
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested;

		public static int FrameCount { get { return Time.m_FrameCount; } }

		// ---- world state ----
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<KeyValuePair<double, Object>> s_TimedDestroys = new List<KeyValuePair<double, Object>>();
		static readonly List<Component> s_Deferred = new List<Component>();
		static readonly List<Component> s_BuiltInScene = new List<Component>();
		internal static readonly List<SceneData> s_Scenes = new List<SceneData>();
		internal static SceneData s_ActiveScene;
		internal static SceneData s_DDOLScene;
		internal static SceneData s_BuildingScene;
		internal static readonly List<SceneOp> s_SceneOps = new List<SceneOp>();
		static int s_DeferDepth, s_AssetDepth, s_SceneBuildDepth;
		static long s_PhaseTick;
		static bool s_InFrame;
		static int s_Generation;
		static int s_PendingIo;
		static readonly ConcurrentQueue<KeyValuePair<int, Action>> s_MainQueue = new ConcurrentQueue<KeyValuePair<int, Action>>();
		static readonly ManualResetEventSlim s_IoSignal = new ManualResetEventSlim(false);

		class InvokeEntry { public MonoBehaviour owner; public string method; public double at; public float repeat; public bool cancelled; }
		internal class SceneOp { public bool load; public string name; public LoadSceneMode mode; public AsyncOperation op; public SceneData scene; }

		static Engine() { NewWorld(); }

		static void NewWorld()
		{
			s_Scenes.Clear();
			s_DDOLScene = new SceneData("DontDestroyOnLoad", -1) { isDDOL = true };
			s_ActiveScene = new SceneData("Untitled", -1);
			s_Scenes.Add(s_ActiveScene);
		}

		internal static SceneData DontDestroyScene { get { return s_DDOLScene; } }
		internal static SceneData SceneForNewObjects { get { return s_BuildingScene ?? s_ActiveScene; } }
		internal static bool CreatingAsset { get { return s_AssetDepth > 0; } }

		// ================= public API =================
		public static void Reset()
		{
			s_Generation++;
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null)
					try { DestroyNow(go); } catch (Exception e) { Console.WriteLine("Reset: " + e); }
			s_Objects.Clear(); s_Behaviours.Clear(); s_StartQueue.Clear(); s_Coroutines.Clear(); s_Invokes.Clear();
			s_DestroyQueue.Clear(); s_TimedDestroys.Clear(); s_Deferred.Clear(); s_BuiltInScene.Clear(); s_SceneOps.Clear();
			s_DeferDepth = s_AssetDepth = s_SceneBuildDepth = 0; s_BuildingScene = null; s_InFrame = false;
			KeyValuePair<int, Action> dummy;
			while (s_MainQueue.TryDequeue(out dummy)) { }
			s_PendingIo = 0;
			NewWorld();
			Time.Reset();
			PlayerPrefs.ClearCache();
			Resources.ClearCache();
			OpenedUrls.Clear();
			QuitRequested = false;
			Application.ResetState();
			SceneManager.ClearEvents();
			// As Unity's player does: work posted to the main thread's context (WebClient's completions, say) runs there in a
			// later frame, and what an earlier launch posted is dropped with it.
			SynchronizationContext.SetSynchronizationContext(new MainThreadContext(s_Generation));
			foreach (Type t in typeof(Engine).Assembly.GetTypes())
			{
				MethodInfo m = t.GetMethod("EngineReset", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (m != null) m.Invoke(null, null);
			}
		}

		public static void Frame()
		{
			if (s_InFrame) throw new InvalidOperationException("Engine.Frame called inside a frame");
			s_InFrame = true;
			try
			{
				// Time moves by FrameTime no matter how much wall-clock time has passed, while
				// Unity's clock follows real time and can also be scaled.
				Time.Advance(FrameTime);
				WaitForIo();
				DrainMainQueue();
				RunStarts();
				s_PhaseTick++;
				// FixedUpdate runs exactly once per frame here, while Unity runs it zero or more
				// times per frame, depending on Time.fixedDeltaTime and the time that has elapsed.
				CallAll("FixedUpdate");
				RunCoroutines(Phase.Fixed);
				s_PhaseTick++;
				CallAll("Update");
				RunInvokes();
				RunCoroutines(Phase.Update);
				CallAll("LateUpdate");
				s_PhaseTick++;
				RunCoroutines(Phase.EndOfFrame);
				ProcessDestroys();
				ProcessSceneOps();
				ProcessDestroys();
				s_PhaseTick++;
			}
			finally { s_InFrame = false; }
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }

		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Frame();
			}
			return condition();
		}

		public static T Build<T>(string name = null) where T : Component { return (T)Build(typeof(T), name); }
		public static Component Build(Type type, string name = null) { return Build(type, name, null); }
		/// Builds the component on an existing object (target) or on a new one named name.
		public static Component Build(Type type, string name, GameObject target)
		{
			if (!typeof(Component).IsAssignableFrom(type)) throw new ArgumentException(type + " is not a Component");
			Component c;
			s_DeferDepth++;
			try
			{
				GameObject go = target ?? new GameObject(name ?? type.Name);
				c = go.AddComponent(type);
				FillFields(c, false);
				if (s_SceneBuildDepth > 0) s_BuiltInScene.Add(c);
			}
			finally { s_DeferDepth--; }
			if (s_DeferDepth == 0) FlushDeferred();
			return c;
		}

		/// Raises OnApplicationPause(paused) and OnApplicationFocus(!paused) on every active behaviour.
		public static void Pause(bool paused)
		{
			Broadcast("OnApplicationPause", paused);
			Broadcast("OnApplicationFocus", !paused);
		}
		public static void Focus(bool focus) { Broadcast("OnApplicationFocus", focus); }

		/// Queues work for the main thread; it runs at the start of the next frame.
		public static void RunOnMainThread(Action a) { s_MainQueue.Enqueue(new KeyValuePair<int, Action>(s_Generation, a)); s_IoSignal.Set(); }

		// ================= async I/O =================
		/// Returns the launch the I/O belongs to: its answer (EndIo) is dropped once Reset has started another.
		internal static int BeginIo() { Interlocked.Increment(ref s_PendingIo); return s_Generation; }
		internal static void EndIo(int generation, Action onMain)
		{
			if (generation != s_Generation) return;
			s_MainQueue.Enqueue(new KeyValuePair<int, Action>(generation, onMain));
			if (Interlocked.Decrement(ref s_PendingIo) < 0) s_PendingIo = 0;
			s_IoSignal.Set();
		}

		// The main thread's SynchronizationContext of one launch (Unity's UnitySynchronizationContext).
		sealed class MainThreadContext : SynchronizationContext
		{
			readonly int m_Generation;
			public MainThreadContext(int generation) { m_Generation = generation; }
			public override void Post(SendOrPostCallback d, object state) { s_MainQueue.Enqueue(new KeyValuePair<int, Action>(m_Generation, () => d(state))); s_IoSignal.Set(); }
			public override void Send(SendOrPostCallback d, object state) { d(state); }
			public override SynchronizationContext CreateCopy() { return this; }
			// An async operation posting back here (a WebClient download) is I/O in flight: frames wait for it as for a request.
			public override void OperationStarted() { if (m_Generation == s_Generation) Interlocked.Increment(ref s_PendingIo); }
			public override void OperationCompleted()
			{
				if (m_Generation != s_Generation) return;
				if (Interlocked.Decrement(ref s_PendingIo) < 0) s_PendingIo = 0;
				s_IoSignal.Set();
			}
		}
		static void WaitForIo()
		{
			// Here a frame blocks for up to NetworkWaitMs of real time while I/O is pending and
			// nothing is queued yet; Unity's player loop never waits on a request and only checks
			// it again in a later frame.
			if (s_PendingIo > 0 && s_MainQueue.IsEmpty) s_IoSignal.Wait(NetworkWaitMs);
			s_IoSignal.Reset();
		}
		static void DrainMainQueue()
		{
			int n = s_MainQueue.Count;
			KeyValuePair<int, Action> a;
			while (n-- > 0 && s_MainQueue.TryDequeue(out a))
			{
				if (a.Key != s_Generation) continue;
				try { a.Value(); } catch (Exception e) { Debug.LogException(e); }
			}
		}

		// ================= messages =================
		static readonly Dictionary<string, MethodInfo> s_MethodCache = new Dictionary<string, MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, int paramCount)
		{
			string key = type.AssemblyQualifiedName + "|" + name + "|" + paramCount;
			MethodInfo found;
			lock (s_MethodCache)
			{
				if (s_MethodCache.TryGetValue(key, out found)) return found;
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == paramCount) { found = m; break; }
					if (found != null) break;
				}
				s_MethodCache[key] = found;
			}
			return found;
		}

		static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}

		internal static bool CallMessage(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 0);
			if (m == null) return false;
			object r = Call(mb, m, null);
			if (name == "Start" && r is IEnumerator && !mb.m_Destroyed) StartCoroutine(mb, (IEnumerator)r, null);
			return true;
		}

		internal static bool Deliver(GameObject go, string methodName, object value)
		{
			if (go.m_Destroyed || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_Destroyed) continue;
				MethodInfo m1 = FindMethod(mb.GetType(), methodName, 1);
				MethodInfo m0 = FindMethod(mb.GetType(), methodName, 0);
				if (m1 != null && (value == null ? !m1.GetParameters()[0].ParameterType.IsValueType || m0 == null : m1.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
				{
					object arg = value;
					if (arg == null && m1.GetParameters()[0].ParameterType.IsValueType) arg = Activator.CreateInstance(m1.GetParameters()[0].ParameterType);
					Call(mb, m1, new object[] { arg }); received = true;
				}
				else if (m0 != null) { Call(mb, m0, null); received = true; }
			}
			return received;
		}

		static void Broadcast(string name, bool arg)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.isActiveAndEnabled) continue;
				MethodInfo m = FindMethod(mb.GetType(), name, 1);
				if (m != null && m.GetParameters()[0].ParameterType == typeof(bool)) Call(mb, m, new object[] { arg });
			}
		}
		internal static void BroadcastQuit()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.isActiveAndEnabled) CallMessage(mb, "OnApplicationQuit");
		}

		static void CallAll(string name)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_Started || !mb.isActiveAndEnabled) continue;
				MethodInfo m = FindMethod(mb.GetType(), name, 0);
				if (m != null) Call(mb, m, null);
			}
		}

		// ================= lifecycle =================
		internal static void RegisterGameObject(GameObject go) { s_Objects.Add(go); }

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb == null) return;
			s_Behaviours.Add(mb);
			if (!c.m_GameObject.activeInHierarchy) return;
			if (s_DeferDepth > 0) s_Deferred.Add(c);
			else Awaken(mb);
		}

		static void Awaken(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				CallMessage(mb, "Awake");
				if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
			}
			if (mb.m_Enabled && !mb.m_Live) Enable(mb);
		}

		static void Enable(MonoBehaviour mb)
		{
			mb.m_Live = true;
			CallMessage(mb, "OnEnable");
			if (!mb.m_Started && !mb.m_StartQueued) { mb.m_StartQueued = true; s_StartQueue.Add(mb); }
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.m_Live) return;
			mb.m_Live = false;
			CallMessage(mb, "OnDisable");
		}

		static void FlushDeferred()
		{
			while (s_Deferred.Count > 0)
			{
				Component[] list = s_Deferred.ToArray();
				s_Deferred.Clear();
				foreach (Component c in list) if (c is MonoBehaviour) Awaken((MonoBehaviour)c);
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if ((object)mb == null) return;
			if (mb.m_Enabled)
			{
				if (!mb.m_Awoken) { if (s_DeferDepth == 0) Awaken(mb); }
				else if (!mb.m_Live) Enable(mb);
			}
			else Disable(mb);
		}

		internal static void ActivationChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (now == was) return;
			if (now)
			{
				List<Component> list = new List<Component>();
				CollectActive(go, list);
				if (s_DeferDepth > 0) { s_Deferred.AddRange(list); return; }
				foreach (Component c in list) if (c is MonoBehaviour) Awaken((MonoBehaviour)c);
			}
			else Deactivate(go);
		}

		static void CollectActive(GameObject go, List<Component> list)
		{
			if (!go.m_ActiveSelf) return;
			foreach (Component c in go.m_Components) if (c is MonoBehaviour) list.Add(c);
			foreach (Transform t in go.m_Transform.m_Children) CollectActive(t.gameObject, list);
		}

		static void Deactivate(GameObject go) { Deactivate(go, true); }
		static void Deactivate(GameObject go, bool root)
		{
			if (!root && !go.m_ActiveSelf) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null) continue;
				Disable(mb);
				StopCoroutines(mb, null);
			}
			foreach (Transform t in go.m_Transform.m_Children.ToArray()) Deactivate(t.gameObject, false);
		}

		static void RunStarts()
		{
			while (s_StartQueue.Count > 0)
			{
				MonoBehaviour[] list = s_StartQueue.ToArray();
				s_StartQueue.Clear();
				foreach (MonoBehaviour mb in list)
				{
					mb.m_StartQueued = false;
					if (mb.m_Destroyed || mb.m_Started || !mb.isActiveAndEnabled) continue;
					mb.m_Started = true;
					CallMessage(mb, "Start");
				}
			}
		}

		// ================= RectTransform and RequireComponent =================
		internal static void EnsureRect(GameObject go)
		{
			Transform old = go.m_Transform;
			if (old is RectTransform) return;
			RectTransform rt = (RectTransform)go.CreateComponent(typeof(RectTransform));
			go.m_Components.Remove(rt);
			go.m_Components[go.m_Components.IndexOf(old)] = rt;
			rt.CopyFrom(old);
			rt.hasChanged = true;
			rt.m_Parent = old.m_Parent;
			if ((object)old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
			foreach (Transform c in old.m_Children) { c.m_Parent = rt; rt.m_Children.Add(c); }
			old.m_Children.Clear();
			old.m_Destroyed = true;
			go.m_Transform = rt;
		}

		static readonly Dictionary<Type, List<Type>> s_Required = new Dictionary<Type, List<Type>>();
		internal static List<Type> RequiredComponents(Type t)
		{
			List<Type> l;
			lock (s_Required)
			{
				if (s_Required.TryGetValue(t, out l)) return l;
				l = new List<Type>();
				foreach (object a in t.GetCustomAttributes(typeof(RequireComponent), true))
				{
					foreach (FieldInfo f in a.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
						if (f.FieldType == typeof(Type) && f.GetValue(a) != null && !l.Contains((Type)f.GetValue(a))) l.Add((Type)f.GetValue(a));
				}
				if (!l.Contains(typeof(RectTransform)) && t.Assembly == typeof(Engine).Assembly && t.Namespace == "UnityEngine.UI") l.Insert(0, typeof(RectTransform));
				s_Required[t] = l;
			}
			return l;
		}
		internal static bool RequiresRect(Type t) { return RequiredComponents(t).Contains(typeof(RectTransform)); }

		// ================= coroutines =================
		enum Phase { Fixed, Update, EndOfFrame }

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (owner.m_Destroyed || (object)owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + ((object)owner.m_GameObject == null ? "" : owner.name) + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = value != null ? FindMethod(mb.GetType(), name, 1) : null;
			if (m == null) m = FindMethod(mb.GetType(), name, 0);
			if (m == null) m = FindMethod(mb.GetType(), name, 1);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) return null;
			return (IEnumerator)Call(mb, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in s_Coroutines)
				if ((object)co.m_Owner == (object)owner && !co.m_Done && (match == null || match(co))) Finish(co);
		}

		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			co.m_Stack.Clear();
			co.m_Wait = null;
		}

		static void Step(Coroutine co)
		{
			while (!co.m_Done && co.m_Stack.Count > 0)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(co); return; }
				if (co.m_Done) return;
				if (!more) { co.m_Stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator && !(y is CustomYieldInstruction)) { co.m_Stack.Push((IEnumerator)y); continue; }
				co.m_Wait = y;
				co.m_WaitTick = s_PhaseTick;
				if (y is WaitForSeconds) co.m_ResumeAt = Time.m_Time + ((WaitForSeconds)y).m_Seconds;
				return;
			}
			Finish(co);
		}

		static bool Ready(Coroutine co, Phase phase)
		{
			if (co.m_WaitTick >= s_PhaseTick) return false;
			object y = co.m_Wait;
			if (y is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (y is WaitForFixedUpdate) return phase == Phase.Fixed;
			if (phase != Phase.Update) return false;
			if (y is WaitForSeconds) return Time.m_Time + 1e-5 >= co.m_ResumeAt;
			if (y is CustomYieldInstruction) return !((CustomYieldInstruction)y).keepWaiting;
			if (y is Coroutine) return ((Coroutine)y).m_Done;
			if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
			return true;
		}

		static void RunCoroutines(Phase phase)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				if (co.m_Owner.m_Destroyed) { Finish(co); continue; }
				bool ready;
				try { ready = Ready(co, phase); }
				catch (Exception e) { Debug.LogException(e); Finish(co); continue; }
				if (ready) Step(co);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		// ================= Invoke =================
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			if (FindMethod(owner.GetType(), method, 0) == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called."); return; }
			s_Invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.m_Time + Math.Max(0f, time), repeat = repeat });
		}
		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in s_Invokes) if ((object)e.owner == (object)owner && (method == null || e.method == method)) e.cancelled = true;
		}
		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in s_Invokes) if (!e.cancelled && (object)e.owner == (object)owner && (method == null || e.method == method)) return true;
			return false;
		}
		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.cancelled) continue;
				if (e.owner.m_Destroyed) { e.cancelled = true; continue; }
				if (Time.m_Time + 1e-5 < e.at) continue;
				if (e.repeat > 0f) e.at += e.repeat; else e.cancelled = true;
				CallMessage(e.owner, e.method);
			}
			s_Invokes.RemoveAll(e => e.cancelled);
		}

		// ================= destruction =================
		internal static void QueueDestroy(Object obj)
		{
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			if (obj.m_DestroyQueued) return;
			obj.m_DestroyQueued = true;
			s_DestroyQueue.Add(obj);
		}
		internal static void ScheduleDestroy(Object obj, double at) { s_TimedDestroys.Add(new KeyValuePair<double, Object>(at, obj)); }

		static void ProcessDestroys()
		{
			for (int i = s_TimedDestroys.Count - 1; i >= 0; i--)
				if (Time.m_Time + 1e-5 >= s_TimedDestroys[i].Key) { Object o = s_TimedDestroys[i].Value; s_TimedDestroys.RemoveAt(i); if (!o.m_Destroyed) QueueDestroy(o); }
			while (s_DestroyQueue.Count > 0)
			{
				Object[] list = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object o in list) if (!o.m_Destroyed) DestroyNow(o);
			}
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_Objects.RemoveAll(g => g.m_Destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				if (go.activeInHierarchy) Deactivate(go);
				List<GameObject> all = new List<GameObject>();
				CollectTree(go, all);
				foreach (GameObject g in all)
					foreach (Component c in g.m_Components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if ((object)mb == null || mb.m_Destroyed) continue;
						StopCoroutines(mb, null);
						CancelInvokes(mb, null);
						if (mb.m_Awoken) CallMessage(mb, "OnDestroy");
					}
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_Components) c.m_Destroyed = true;
					g.m_Destroyed = true;
				}
				Transform p = go.m_Transform.m_Parent;
				if ((object)p != null) p.m_Children.Remove(go.m_Transform);
				if (!s_InFrame) { s_Behaviours.RemoveAll(b => b.m_Destroyed); s_Objects.RemoveAll(g => g.m_Destroyed); }
				return;
			}
			Component comp = obj as Component;
			if ((object)comp != null)
			{
				if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
				MonoBehaviour mb = comp as MonoBehaviour;
				if ((object)mb != null)
				{
					Disable(mb);
					StopCoroutines(mb, null);
					CancelInvokes(mb, null);
					if (mb.m_Awoken) CallMessage(mb, "OnDestroy");
				}
				comp.m_Destroyed = true;
				if ((object)comp.m_GameObject != null) comp.m_GameObject.m_Components.Remove(comp);
				return;
			}
			obj.m_Destroyed = true;
		}

		static void CollectTree(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform t in go.m_Transform.m_Children) CollectTree(t.gameObject, all);
		}

		// ================= queries =================
		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			foreach (GameObject go in s_Objects.ToArray()) if (!go.m_Destroyed) yield return go;
		}

		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			bool wantGo = type == typeof(GameObject);
			foreach (GameObject go in LiveGameObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (wantGo) { yield return go; continue; }
				foreach (Component c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static int RootIndex(Transform t)
		{
			int i = 0;
			foreach (GameObject go in s_Objects)
			{
				if (go.m_Destroyed || (object)go.m_Transform.m_Parent != null || go.m_Scene != t.gameObject.m_Scene) continue;
				if ((object)go.m_Transform == (object)t) return i;
				i++;
			}
			return 0;
		}

		// ================= field filling =================
		internal static bool IsEngineType(Type t) { return t.Assembly == typeof(Engine).Assembly; }

		internal static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsLiteral || f.IsInitOnly) return false;
			if (f.IsNotSerialized || f.IsDefined(typeof(NonSerializedAttribute), true)) return false;
			if (f.Name.Contains("<")) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static IEnumerable<FieldInfo> AppFields(Type type)
		{
			for (Type t = type; t != null && !IsEngineType(t) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerializedField(f)) yield return f;
		}

		static void FillFields(Component c, bool appComponentsOnly)
		{
			bool template = c.m_GameObject.m_IsAsset;
			foreach (FieldInfo f in AppFields(c.GetType()))
			{
				object v = f.GetValue(c);
				Type ft = f.FieldType;
				if (v != null && !(v is Object && ((Object)v).m_Destroyed)) continue;
				// A hidden field can't be given an object in the scene: it stays null, as in a built player.
				if (typeof(Object).IsAssignableFrom(ft) && f.IsDefined(typeof(HideInInspector), true)) continue;
				try
				{
					if (typeof(Component).IsAssignableFrom(ft) && !IsEngineType(ft))
					{
						// A field typed as an app component is linked to a matching component
						// found in the world, or in the template's own hierarchy, preferring one
						// on an active object; Unity only sets the references that were serialized
						// in the scene or prefab.
						Component found = template ? c.m_GameObject.transform.root.gameObject.GetComponentInChildren(ft, true) : FindForField(ft);
						if (found != null) f.SetValue(c, found);
						continue;
					}
					if (appComponentsOnly) continue;
					if (ft == typeof(GameObject)) f.SetValue(c, NewChild(c, f.Name, false));
					else if (ft == typeof(Transform)) f.SetValue(c, NewChild(c, f.Name, false).transform);
					else if (ft == typeof(RectTransform)) f.SetValue(c, NewChild(c, f.Name, true).transform);
					else if (typeof(Component).IsAssignableFrom(ft))
					{
						if (ft.IsAbstract) continue;
						f.SetValue(c, NewChild(c, f.Name, RequiresRect(ft)).AddComponent(ft));
					}
					else if (typeof(Object).IsAssignableFrom(ft))
					{
						// An empty field for an engine asset type gets a placeholder from
						// Resources, while in Unity an unassigned asset reference stays null.
						if (IsEngineType(ft) && !ft.IsAbstract) f.SetValue(c, Resources.Placeholder(ft, f.Name));
					}
					else if (ft == typeof(string)) f.SetValue(c, "");
					else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
					else if (ft.IsClass && !ft.IsAbstract && IsPlainSerializable(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
						f.SetValue(c, Activator.CreateInstance(ft, true));
				}
				catch (Exception e) { Debug.LogWarning("Engine.Build: field " + f.Name + " of " + c.GetType().Name + " not filled: " + e.Message); }
			}
		}

		static bool IsPlainSerializable(Type t)
		{
			if (typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return t.IsSerializable || (IsEngineType(t) && t.Namespace == "UnityEngine.Events");
		}

		static Component FindForField(Type ft)
		{
			Component best = null;
			foreach (GameObject go in LiveGameObjects())
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && ft.IsInstanceOfType(c))
					{
						if (go.activeInHierarchy) return c;
						if (best == null) best = c;
					}
			return best;
		}

		static GameObject NewChild(Component owner, string name, bool rect)
		{
			GameObject go = rect || owner.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			go.m_Transform.SetParent(owner.transform, false);
			return go;
		}

		// ================= prefab templates =================
		internal static GameObject BuildTemplate(string path, Type[] types)
		{
			s_AssetDepth++;
			try
			{
				string n = path.Contains("/") ? path.Substring(path.LastIndexOf('/') + 1) : path;
				bool rect = false;
				foreach (Type t in types) if (RequiresRect(t)) rect = true;
				GameObject go = rect ? new GameObject(n, typeof(RectTransform)) : new GameObject(n);
				List<Component> comps = new List<Component>();
				foreach (Type t in types) { Component c = go.AddComponent(t); if (c != null) comps.Add(c); }
				foreach (Component c in comps) FillFields(c, false);
				return go;
			}
			finally { s_AssetDepth--; }
		}

		internal static GameObject Placeholder(string name)
		{
			s_AssetDepth++;
			try { return new GameObject(name); }
			finally { s_AssetDepth--; }
		}

		// ================= Instantiate =================
		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if ((object)original == null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			Component srcComp = original as Component;
			if ((object)srcGo == null && (object)srcComp != null) srcGo = srcComp.m_GameObject;
			if ((object)srcGo == null)
			{
				Object o = original.CloneRaw();
				o.name = original.name + "(Clone)";
				// A ScriptableObject copy owns its lists (Unity copies the serialized data) and runs its Awake and OnEnable.
				if (o is ScriptableObject)
				{
					foreach (FieldInfo f in AppFields(o.GetType()))
						if (f.GetValue(o) is IList l && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(f.FieldType, l));
					ScriptableObject.Call(o, "Awake");
					ScriptableObject.Call(o, "OnEnable");
				}
				return o;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			SceneData prevBuild = s_BuildingScene;
			if ((object)parent != null) s_BuildingScene = parent.gameObject.m_Scene;
			GameObject root;
			try { root = CloneTree(srcGo, map, pairs); }
			finally { s_BuildingScene = prevBuild; }
			root.name = srcGo.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
			Transform rt = root.m_Transform;
			if ((object)parent != null)
			{
				if (pos.HasValue || worldStays)
				{
					Vector3 wp = pos ?? srcGo.m_Transform.position;
					Quaternion wr = rot ?? srcGo.m_Transform.rotation;
					rt.m_Parent = parent; parent.m_Children.Add(rt);
					rt.position = wp; rt.rotation = wr;
				}
				else { rt.m_Parent = parent; parent.m_Children.Add(rt); }
			}
			else if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot ?? Quaternion.identity; }
			if (root.activeInHierarchy)
			{
				List<Component> list = new List<Component>();
				CollectActive(root, list);
				if (s_DeferDepth > 0) s_Deferred.AddRange(list);
				else foreach (Component c in list) if (c is MonoBehaviour) Awaken((MonoBehaviour)c);
			}
			if ((object)srcComp != null) return (Object)map[srcComp];
			return root;
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = src.m_Transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_Transform.CopyFrom(src.m_Transform);
			map[src] = go;
			map[src.m_Transform] = go.m_Transform;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component n;
				if (IsEngineType(c.GetType()))
				{
					n = (Component)c.CloneRaw();
					n.m_GameObject = go;
					go.m_Components.Add(n);
				}
				else n = go.CreateComponent(c.GetType());
				// A component off in the original is off in the copy.
				if (n is Behaviour) ((Behaviour)n).m_Enabled = ((Behaviour)c).m_Enabled;
				MonoBehaviour mb = n as MonoBehaviour;
				if ((object)mb != null)
				{
					mb.m_Awoken = mb.m_Started = mb.m_StartQueued = mb.m_Live = false;
					s_Behaviours.Add(mb);
				}
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform t in src.m_Transform.m_Children)
			{
				GameObject child = CloneTree(t.gameObject, map, pairs);
				child.m_Transform.m_Parent = go.m_Transform;
				go.m_Transform.m_Children.Add(child.m_Transform);
			}
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			bool engine = IsEngineType(src.GetType());
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral || f.IsStatic) continue;
					if (!engine && !IsEngineType(t) && (!IsSerializedField(f) || !CanSerialize(f.FieldType))) continue;
					if (!engine && IsEngineType(t)) continue; // engine base fields of an app component keep the constructor's values
					object v = f.GetValue(src);
					f.SetValue(dst, Remap(v, map, 0));
				}
		}

		static bool CanSerialize(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && CanSerialize(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return CanSerialize(t.GetGenericArguments()[0]);
			if (IsEngineType(t)) return t.IsValueType || IsPlainSerializable(t);
			return IsPlainSerializable(t) || (t.IsValueType && t.IsSerializable && (t.Namespace == null || !t.Namespace.StartsWith("System")));
		}

		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static object Remap(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			Object o = v as Object;
			if ((object)o != null) { object r; return map.TryGetValue(o, out r) ? r : v; }
			if (v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || v is Delegate) return v;
			if (depth > 6) return v;
			Array arr = v as Array;
			if (arr != null)
			{
				Array copy = (Array)arr.Clone();
				if (!copy.GetType().GetElementType().IsValueType)
					for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map, depth + 1), i);
				return copy;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object e in src) copy.Add(Remap(e, map, depth + 1));
				return copy;
			}
			if (t.IsClass && IsPlainSerializable(t))
			{
				object existing;
				if (map.TryGetValue(v, out existing)) return existing;
				object copy = s_MemberwiseClone.Invoke(v, null);
				map[v] = copy;
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.FieldType.IsPrimitive && f.FieldType != typeof(string)) f.SetValue(copy, Remap(f.GetValue(v), map, depth + 1));
				return copy;
			}
			return v;
		}

		// ================= scenes =================
		internal static void QueueSceneOp(SceneOp op) { s_SceneOps.Add(op); }

		static void ProcessSceneOps()
		{
			int guard = 0;
			while (s_SceneOps.Count > 0 && guard++ < 16)
			{
				SceneOp op = s_SceneOps[0];
				if (op.load && op.op != null && !op.op.allowSceneActivation)
				{
					op.op.m_Progress = 0.9f;
					// a load held back waits; later ops wait behind it, as Unity's queue does
					return;
				}
				s_SceneOps.RemoveAt(0);
				if (op.load) PerformLoad(op.name, op.mode);
				else PerformUnload(op.scene);
				if (op.op != null) op.op.Complete();
			}
		}

		static void PerformLoad(string name, LoadSceneMode mode)
		{
			SceneData old = s_ActiveScene;
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in s_Objects.ToArray())
					if (!go.m_Destroyed && go.m_Scene != s_DDOLScene && (object)go.m_Transform.m_Parent == null) DestroyNow(go);
				ProcessDestroys();
				foreach (SceneData s in s_Scenes.ToArray()) { s.isLoaded = false; SceneManager.RaiseUnloaded(s); }
				s_Scenes.Clear();
				Time.m_LevelLoadTime = Time.m_Time;
			}
			SceneData scene = new SceneData(name, SceneManager.BuildIndexOf(name));
			s_Scenes.Add(scene);
			if (mode == LoadSceneMode.Single) s_ActiveScene = scene;
			SceneData prevBuild = s_BuildingScene;
			s_BuildingScene = scene;
			s_SceneBuildDepth++;
			s_DeferDepth++;
			bool ok = true;
			try
			{
				if (SceneBuilder != null) ok = SceneBuilder(name);
				foreach (Component c in s_BuiltInScene.ToArray()) if (!c.m_Destroyed) FillFields(c, true);
			}
			catch (Exception e) { Debug.LogException(e); }
			finally
			{
				s_BuiltInScene.Clear();
				s_DeferDepth--;
				s_SceneBuildDepth--;
				s_BuildingScene = prevBuild;
			}
			if (!ok) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
			if (s_DeferDepth == 0) FlushDeferred();
			SceneManager.RaiseLoaded(scene, mode);
			if (mode == LoadSceneMode.Single) SceneManager.RaiseActiveChanged(old, scene);
		}

		static void PerformUnload(SceneData scene)
		{
			if (scene == null || !s_Scenes.Contains(scene)) return;
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.m_Scene == scene && (object)go.m_Transform.m_Parent == null) DestroyNow(go);
			s_Scenes.Remove(scene);
			scene.isLoaded = false;
			if (s_ActiveScene == scene)
			{
				// Unity refuses to unload the last loaded scene, while here unloading it leaves a
				// new empty "Untitled" scene active instead.
				s_ActiveScene = s_Scenes.Count > 0 ? s_Scenes[0] : new SceneData("Untitled", -1);
				if (!s_Scenes.Contains(s_ActiveScene)) s_Scenes.Add(s_ActiveScene);
			}
			SceneManager.RaiseUnloaded(scene);
		}
	}
}
