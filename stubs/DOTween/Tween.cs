// Stand-in for DOTween's Tween, Tweener and Sequence (DG.Tweening): tweens stepped by simulated frame time.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum LoopType { Restart, Yoyo, Incremental }
	public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
	public enum LogBehaviour { Default, Verbose, ErrorsOnly }
	public enum UpdateType { Normal, Late, Fixed, Manual }

	public abstract class Tween
	{
		public object id;
		public object target;
		public float timeScale = 1f;

		internal float delay, duration;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal Ease ease = Ease.OutQuad;
		internal bool isRelative, autoKill = true, isIndependentUpdate, isBackwards;
		internal TweenCallback onPlay, onStart, onUpdate, onComplete, onKill, onPause, onStepComplete, onRewind;

		internal bool active = true, isPlaying = true, startupDone, playedOnce, isComplete;
		internal float elapsedDelay, position;
		internal int completedLoops;
		internal Sequence parent;

		internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }
		internal float Full { get { return completedLoops * duration + position; } }

		internal virtual void Startup() { }
		// Sets the tween at loop-relative progress p (0..1, already reversed for yoyo), in loop number loopIdx.
		internal abstract void ApplyAt(float p, int loopIdx, bool callbacks);
		internal virtual void OnLoopRestart() { }
		internal virtual void OnKilled() { }

		internal void GotoFull(float full, bool callbacks)
		{
			if (duration <= 0f && loops < 0) loops = 1;
			float fullDur = FullDuration;
			if (full < 0f) full = 0f;
			if (full > fullDur) full = fullDur;
			if (!startupDone) { startupDone = true; Startup(); }
			if (!playedOnce && full >= 0f)
			{
				playedOnce = true;
				if (callbacks && onStart != null) onStart();
				if (callbacks && onPlay != null) onPlay();
			}
			int newLoops; float newPos;
			if (full >= fullDur) { newLoops = loops; newPos = duration; }
			else { newLoops = duration > 0f ? (int)(full / duration) : 0; newPos = full - newLoops * duration; }
			while (completedLoops < newLoops && active)
			{
				Apply(completedLoops, 1f, callbacks);
				completedLoops++;
				position = 0f;
				if (callbacks && onStepComplete != null) onStepComplete();
				if (completedLoops < loops || loops < 0) OnLoopRestart();
			}
			if (!active) return;
			if (newLoops < completedLoops) { completedLoops = newLoops; OnLoopRestart(); }
			position = newPos;
			if (newLoops >= loops && loops >= 0) Apply(loops - 1, 1f, callbacks);
			else Apply(completedLoops, duration > 0f ? position / duration : 1f, callbacks);
			if (callbacks && onUpdate != null) onUpdate();
			bool nowComplete = full >= fullDur;
			if (nowComplete && !isComplete)
			{
				isComplete = true;
				if (callbacks && onComplete != null) onComplete();
			}
			else if (!nowComplete) isComplete = false;
		}

		void Apply(int loopIdx, float p, bool callbacks)
		{
			bool reversed = loopType == LoopType.Yoyo && loopIdx % 2 == 1;
			ApplyAt(reversed ? 1f - p : p, loopType == LoopType.Incremental ? loopIdx : 0, callbacks);
		}

		// Called by the DOTween runner once a frame for top-level tweens.
		internal void Step(float dt)
		{
			if (!active || !isPlaying) return;
			UnityEngine.Object o = target as UnityEngine.Object;
			if (target != null && o == null && target is UnityEngine.Object) { Kill(false, false); return; }
			dt *= timeScale;
			if (!isBackwards)
			{
				if (elapsedDelay < delay)
				{
					elapsedDelay += dt;
					if (elapsedDelay < delay) return;
					dt = elapsedDelay - delay;
					elapsedDelay = delay;
				}
				GotoFull(Full + dt, true);
				if (isComplete && active)
				{
					isPlaying = false;
					if (autoKill) Kill(false, true);
				}
			}
			else
			{
				GotoFull(Full - dt, true);
				if (Full <= 0f) { isPlaying = false; if (onRewind != null) onRewind(); }
			}
		}

		internal void Kill(bool complete, bool callbacks)
		{
			if (!active) return;
			if (complete && !isComplete && loops >= 0) GotoFull(FullDuration, true);
			if (!active) return;
			active = false;
			isPlaying = false;
			OnKilled();
			if (callbacks && onKill != null) onKill();
		}

		internal void Complete()
		{
			if (!active || loops < 0) return;
			elapsedDelay = delay;
			if (!isComplete) GotoFull(FullDuration, true);
			isPlaying = false;
			if (parent == null && autoKill) Kill(false, true);
		}

		internal void GotoFromParent(float local, bool callbacks)
		{
			if (local < delay) { if (startupDone) GotoFull(0f, false); return; }
			GotoFull(local - delay, callbacks);
		}

		internal float TotalInParent { get { return delay + (loops < 0 ? duration : duration * loops); } }
	}

	public abstract class Tweener : Tween
	{
		public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1f);
		public abstract Tweener ChangeEndValue(object newEndValue, float newDuration = -1f, bool snapStartValue = false);
	}

	// A tweener of a value of type T between a start (read at start-up) and an end value.
	internal sealed class TweenerOf<T> : Tweener
	{
		readonly DOGetter<T> getter;
		readonly DOSetter<T> setter;
		readonly Func<T, T, float, T> lerp;
		readonly Func<T, T, T> add;
		T start, end, endValue;
		bool startSet;
		// Optional: value from the start value and the linear progress (shakes).
		internal Func<T, float, T> evaluate;
		// Optional: end value computed from the start value (rotations).
		internal Func<T, T, T> resolveEnd;

		internal TweenerOf(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
		{
			this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration < 0f ? 0f : duration;
			this.lerp = lerp; this.add = add;
		}

		internal override void Startup()
		{
			if (!startSet) start = getter();
			end = isRelative && add != null ? add(start, endValue) : endValue;
			if (resolveEnd != null) end = resolveEnd(start, end);
		}

		internal override void ApplyAt(float p, int loopIdx, bool callbacks)
		{
			if (evaluate != null) { setter(evaluate(start, p)); return; }
			float e = Easing.Evaluate(ease, p);
			if (loopIdx == 0) setter(lerp(start, end, e));
			else setter(lerp(lerp(start, end, loopIdx), lerp(start, end, loopIdx + 1), e));
		}

		/// <summary>
		/// Unlike DOTween, neither this nor ChangeEndValue checks whether the tween sits in a
		/// Sequence or whether the new value has the tweened type. Here a value of the wrong type
		/// throws InvalidCastException on the cast. DOTween instead logs an error and returns the
		/// tween unchanged.
		/// </summary>
		public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1f)
		{
			start = (T)newStartValue; startSet = true;
			if (newDuration >= 0f) duration = newDuration;
			if (startupDone) end = isRelative && add != null ? add(start, endValue) : endValue;
			return this;
		}

		public override Tweener ChangeEndValue(object newEndValue, float newDuration = -1f, bool snapStartValue = false)
		{
			endValue = (T)newEndValue;
			if (newDuration >= 0f) duration = newDuration;
			if (snapStartValue) startSet = false;
			if (startupDone) Startup();
			return this;
		}
	}

	public sealed class Sequence : Tween
	{
		class Item { public float at; public Tween tween; public TweenCallback callback; }
		readonly List<Item> items = new List<Item>();
		float lastInsert;
		float lastLocal = -1f;

		internal Sequence() { ease = Ease.Linear; }

		/// <summary>
		/// No check is made that this sequence has already started, so items can still be added
		/// after it runs; DOTween logs an error once a sequence has started and refuses the
		/// addition.
		/// </summary>
		void Add(float at, Tween t, TweenCallback cb)
		{
			if (t != null)
			{
				// A tween that is already nested or already killed is dropped here without any
				// message, and no item is recorded for it. DOTween logs an error for either case.
				if (t.parent != null || !t.active) return;
				t.parent = this;
				t.isPlaying = false;
				DOTween.Unregister(t);
				if (t.loops < 0) t.loops = 1;
				lastInsert = at;
			}
			items.Add(new Item { at = at, tween = t, callback = cb });
			float end = at + (t != null ? t.TotalInParent : 0f);
			if (end > duration) duration = end;
		}

		public Sequence Append(Tween t) { Add(duration, t, null); return this; }
		public Sequence Join(Tween t) { Add(lastInsert, t, null); return this; }
		public Sequence Insert(float atPosition, Tween t) { Add(atPosition, t, null); return this; }
		public Sequence AppendInterval(float interval) { duration += interval; return this; }
		public Sequence AppendCallback(TweenCallback callback) { Add(duration, null, callback); return this; }
		public Sequence InsertCallback(float atPosition, TweenCallback callback) { Add(atPosition, null, callback); return this; }
		public Sequence Prepend(Tween t)
		{
			if (t == null || t.parent != null) return this;
			float shift = t.TotalInParent;
			foreach (Item i in items) i.at += shift;
			duration += shift;
			Add(0f, t, null);
			return this;
		}
		public Sequence PrependInterval(float interval)
		{
			foreach (Item i in items) i.at += interval;
			duration += interval;
			return this;
		}

		internal override void ApplyAt(float p, int loopIdx, bool callbacks)
		{
			float t = duration * Easing.Evaluate(ease, p);
			if (t >= lastLocal)
			{
				for (int n = 0; n < items.Count; n++)
				{
					Item i = items[n];
					if (i.tween != null) { if (t >= i.at) i.tween.GotoFromParent(t - i.at, callbacks); }
					else if (i.callback != null && callbacks && lastLocal < i.at && i.at <= t) i.callback();
				}
			}
			else
			{
				for (int n = items.Count - 1; n >= 0; n--)
				{
					Item i = items[n];
					if (i.tween != null && i.tween.startupDone && lastLocal >= i.at) i.tween.GotoFromParent(t - i.at, callbacks);
				}
			}
			lastLocal = t;
		}

		internal override void OnLoopRestart()
		{
			if (loopType == LoopType.Yoyo) return;
			for (int n = items.Count - 1; n >= 0; n--)
				if (items[n].tween != null && items[n].tween.startupDone) items[n].tween.GotoFull(0f, false);
			lastLocal = -1f;
		}

		internal override void OnKilled()
		{
			foreach (Item i in items) if (i.tween != null) i.tween.Kill(false, true);
		}

		internal void ResetChildren()
		{
			for (int n = items.Count - 1; n >= 0; n--)
				if (items[n].tween != null && items[n].tween.startupDone) { items[n].tween.GotoFull(0f, false); items[n].tween.playedOnce = false; }
			lastLocal = -1f;
		}
	}

	public class TweenParams
	{
		internal float delay; internal Ease ease = Ease.Unset;
		internal int loops = 1; internal LoopType loopType;
		internal object id;
		internal TweenCallback onComplete;

		public TweenParams SetDelay(float delay) { this.delay = delay; return this; }
		public TweenParams SetEase(Ease ease) { this.ease = ease; return this; }
		public TweenParams SetLoops(int loops, LoopType loopType = LoopType.Restart) { this.loops = loops; this.loopType = loopType; return this; }
		public TweenParams SetId(object id) { this.id = id; return this; }
		public TweenParams OnComplete(TweenCallback action) { onComplete = action; return this; }
	}
}
