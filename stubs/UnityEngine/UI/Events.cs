// Stand-in for UnityEngine.Events: UnityEvent, UnityEvent<T...> and the UnityAction delegates (runtime listeners only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	public abstract class UnityEventBase
	{
		List<Delegate> m_Calls = new List<Delegate>();
		Owner m_Own;

		protected UnityEventBase() { m_Own = new Owner(this); }

		// Runtime listeners are not copied when Object.Instantiate copies the event: a copy starts with none, as in Unity.
		List<Delegate> Listeners { get { if (!Owner.Mine(ref m_Own, this) || m_Calls == null) m_Calls = new List<Delegate>(); return m_Calls; } }

		protected void AddCall(Delegate call) { if (call != null) Listeners.Add(call); }
		protected void RemoveCall(Delegate call) { int i = Listeners.LastIndexOf(call); if (i >= 0) m_Calls.RemoveAt(i); }
		public void RemoveAllListeners() { Listeners.Clear(); }
		public int GetPersistentEventCount() { return 0; }
		// Stand-in only: the number of runtime listeners.
		public int listenerCount { get { return Listeners.Count; } }
		// Listeners are called on a copy, so a listener may add or remove listeners.
		protected Delegate[] Calls() { return Listeners.ToArray(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }
		public void Invoke() { foreach (UnityAction a in Calls()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls()) a(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
		public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in Calls()) a(arg0, arg1); }
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveCall(call); }
		public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> a in Calls()) a(arg0, arg1, arg2); }
	}
}
