using System;
using System.Collections.Concurrent;

/// <summary>
/// Queue of callbacks handed over from request threads; RalrezoManager drains it each frame on
/// the main thread with CheckRequests.
/// </summary>
public class RalrezoRequestMgr
{
	private readonly ConcurrentQueue<IBaseCallback> m_callbacks = new ConcurrentQueue<IBaseCallback>();

	public RalrezoRequestMgr()
	{
	}

	public void AddCallback(IBaseCallback cb)
	{
		if (cb != null)
			m_callbacks.Enqueue(cb);
	}

	/// <summary>
	/// Runs the callbacks queued before this call; one that throws is logged and the rest still run.
	/// Callbacks queued while draining wait for the next frame.
	/// </summary>
	public void CheckRequests()
	{
		int count = m_callbacks.Count;
		IBaseCallback cb;
		while (count-- > 0 && m_callbacks.TryDequeue(out cb))
		{
			try
			{
				cb.Run();
			}
			catch (Exception e)
			{
				DebugSystem.LogError("RalrezoRequestMgr", e.ToString());
			}
		}
	}
}
