// Stand-in for iTween (MoveTo with a Hashtable of arguments), moving objects over simulated frame time.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo, linear, spring }
	/// <summary>
	/// Never read here: a looptype argument is ignored, so each move runs once, whereas iTween
	/// repeats loop and pingPong moves.
	/// </summary>
	public enum LoopType { none, loop, pingPong }

	Hashtable args;
	float time = 1f, delay, elapsed;
	bool isLocal, running;
	Vector3 from, to;
	EaseType ease = EaseType.easeOutExpo;

	// Moves target to args["position"] (a Vector3 or a Transform), or to args["x"/"y"/"z"], over args["time"] seconds
	// after args["delay"]; then SendMessage(args["oncomplete"], args["oncompleteparams"]) on args["oncompletetarget"] or target.
	public static void MoveTo(GameObject target, Hashtable args)
	{
		if (target == null || args == null) return;
		iTween t = target.AddComponent<iTween>();
		t.args = args;
		if (args.Contains("time")) t.time = Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) t.delay = Convert.ToSingle(args["delay"]);
		if (args.Contains("islocal")) t.isLocal = (bool)args["islocal"];
		if (args.Contains("easetype"))
		{
			object e = args["easetype"];
			if (e is EaseType) t.ease = (EaseType)e;
			else { EaseType parsed; if (Enum.TryParse(e.ToString(), out parsed)) t.ease = parsed; else t.ease = EaseType.linear; }
		}
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable(args.Length / 2);
		// An odd trailing argument is dropped here; iTween instead logs an error and returns null.
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) Destroy(t);
	}

	void Update()
	{
		if (args == null) return;
		if (!running)
		{
			elapsed += Time.deltaTime;
			if (elapsed < delay) return;
			running = true;
			elapsed -= delay;
			from = isLocal ? transform.localPosition : transform.position;
			to = from;
			object p = args.Contains("position") ? args["position"] : null;
			if (p is Transform) to = isLocal ? ((Transform)p).localPosition : ((Transform)p).position;
			else if (p is Vector3) to = (Vector3)p;
			// Applied on top of position here; iTween reads x, y and z only when no position is
			// given.
			if (args.Contains("x")) to.x = Convert.ToSingle(args["x"]);
			if (args.Contains("y")) to.y = Convert.ToSingle(args["y"]);
			if (args.Contains("z")) to.z = Convert.ToSingle(args["z"]);
		}
		else elapsed += Time.deltaTime;
		float k = time <= 0f ? 1f : Math.Min(1f, elapsed / time);
		float e = Ease(k);
		Vector3 v = new Vector3(from.x + (to.x - from.x) * e, from.y + (to.y - from.y) * e, from.z + (to.z - from.z) * e);
		if (isLocal) transform.localPosition = v; else transform.position = v;
		if (k < 1f) return;
		Hashtable a = args;
		args = null;
		Destroy(this);
		if (!a.Contains("oncomplete") || a["oncomplete"] == null) return;
		GameObject receiver = a.Contains("oncompletetarget") ? a["oncompletetarget"] as GameObject : gameObject;
		if (receiver == null) return;
		string method = a["oncomplete"].ToString();
		if (a.Contains("oncompleteparams")) receiver.SendMessage(method, a["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		else receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}

	float Ease(float k)
	{
		switch (ease)
		{
			case EaseType.easeInQuad: return k * k;
			case EaseType.easeOutQuad: return 1f - (1f - k) * (1f - k);
			case EaseType.easeInOutQuad: return k < 0.5f ? 2f * k * k : 1f - 2f * (1f - k) * (1f - k);
			case EaseType.easeInCubic: return k * k * k;
			case EaseType.easeOutCubic: return 1f - (1f - k) * (1f - k) * (1f - k);
			case EaseType.easeInOutCubic: return k < 0.5f ? 4f * k * k * k : 1f - 4f * (1f - k) * (1f - k) * (1f - k);
			case EaseType.easeInSine: return 1f - (float)Math.Cos(k * Math.PI / 2);
			case EaseType.easeOutSine: return (float)Math.Sin(k * Math.PI / 2);
			case EaseType.easeInOutSine: return (float)(1 - Math.Cos(Math.PI * k)) / 2f;
			case EaseType.easeInExpo: return k <= 0f ? 0f : (float)Math.Pow(2, 10 * k - 10);
			case EaseType.easeOutExpo: return k >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * k);
			case EaseType.easeInOutExpo: return k <= 0f ? 0f : k >= 1f ? 1f : k < 0.5f ? (float)Math.Pow(2, 20 * k - 10) / 2f : (2f - (float)Math.Pow(2, -20 * k + 10)) / 2f;
			// spring falls through to linear here; iTween's spring curve overshoots the end before
			// settling.
			default: return k;
		}
	}
}
