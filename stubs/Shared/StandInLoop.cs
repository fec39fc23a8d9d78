// Helper of the SDK stand-ins (no SDK of its own): runs SDK callbacks on a later simulated frame, as the native SDKs answer asynchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class StandInLoop : MonoBehaviour
{
	static StandInLoop instance;
	static readonly List<Action> queue = new List<Action>();

	// Runs the action during the next frame's Update (on the main thread).
	public static void Next(Action action)
	{
		if (instance == null)
		{
			queue.Clear();
			GameObject go = new GameObject("[SDK stand-ins]");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<StandInLoop>();
		}
		queue.Add(action);
	}

	void Update()
	{
		if (!ReferenceEquals(instance, this)) return;
		Action[] now = queue.ToArray();
		queue.Clear();
		foreach (Action a in now) a();
	}

	void OnDestroy()
	{
		if (ReferenceEquals(instance, this)) { queue.Clear(); instance = null; }
	}
}
