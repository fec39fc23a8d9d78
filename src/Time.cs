/*
 * Timer adds up frame time toward its Time value and runs its callback in Finish. TimeMgr ticks
 * every registered timer in Update and fires those that are due. Removal goes through a queue that
 * is emptied after the loop, so a timer can stop itself from inside its own callback. TimeMgr's
 * Start must run before any AddTimer call, because it creates both collections.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class Timer
{
	public float Time;
	public float Accum;
	private Action m_cb;

	public Timer(float time, Action cb)
	{
		Time = time;
		m_cb = cb;
		Accum = 0;
	}

	public void Reset()
	{
		Accum = 0f;
	}

	public void Finish()
	{
		if (m_cb != null)
		{
			m_cb();
		}

		this.Stop();
	}

	public void Stop()
	{
		// Only queues the timer. It leaves the list at the end of the next or current Update.
		TimeMgr.GetInstance().RemoveTimer(this);
	}	
}

public class TimeMgr : ILogicMgr
{
	List<Timer> m_timersList;
	Queue<Timer> m_timersFinished;

	public TimeMgr()
	{

	}

	public static TimeMgr GetInstance()
	{
		return AppMgr.GetInstance().GetTimeMgr();
	}

	public void AddTimer(Timer t)
	{
		m_timersList.Add(t);
	}

	public void AddTimer(float time, Action cb)
	{
		m_timersList.Add(new Timer(time, cb));
	}

	public void RemoveTimer(Timer t)
	{
		m_timersFinished.Enqueue(t);
	}

	public override void Start()
	{
		m_timersList = new List<Timer>();
		m_timersFinished = new Queue<Timer>();
	}

	public override void Update()
	{
		// A timer that is not removed fires again every frame. A timer added from a callback
		// during this loop starts ticking on the next Update.
		foreach(var t in m_timersList.ToArray())
		{
			// Example: a Time of 2 at 60 frames per second (deltaTime of about 0.0167) fires after
			// about 120 frames.
			t.Accum += UnityEngine.Time.deltaTime;
			if(t.Accum >= t.Time)
			{
				t.Finish();
			}
		}

		while(m_timersFinished.Count > 0)
		{
			// Removing a timer that is no longer in the list does nothing, so a timer queued twice
			// is harmless.
			m_timersList.Remove(m_timersFinished.Dequeue());
		}
	}
}
