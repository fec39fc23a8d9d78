// Stand-in for Unity's yield instructions, Coroutine and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		double m_WaitUntil = -1;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (m_WaitUntil < 0) m_WaitUntil = Time.m_Realtime + waitTime;
				if (Time.m_Realtime + 1e-6 < m_WaitUntil) return true;
				m_WaitUntil = -1;
				return false;
			}
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal double m_ResumeAt;
		internal long m_WaitTick;
		internal bool m_Done;
		internal Coroutine() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;
		bool m_AllowSceneActivation = true;
		Action<AsyncOperation> m_Completed;

		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_IsDone ? 1f : m_Progress; } }
		public int priority { get; set; }
		/// <summary>
		/// Nothing here holds completion back when this is false, while in Unity a scene load then
		/// waits at progress 0.9.
		/// </summary>
		public bool allowSceneActivation { get { return m_AllowSceneActivation; } set { m_AllowSceneActivation = value; } }
		public event Action<AsyncOperation> completed
		{
			add { if (m_IsDone) value(this); else m_Completed += value; }
			remove { m_Completed -= value; }
		}
		internal void Complete()
		{
			if (m_IsDone) return;
			m_IsDone = true;
			m_Progress = 1f;
			Action<AsyncOperation> c = m_Completed;
			m_Completed = null;
			if (c != null)
			{
				try { c(this); } catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
