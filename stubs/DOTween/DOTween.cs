// Stand-in for DOTween's static DOTween class (DG.Tweening) and its hidden per-frame runner.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public interface IDOTweenInit
	{
		IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
	}

	public static class DOTween
	{
		public static bool useSafeMode = true;
		public static LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly;
		public static Ease defaultEaseType = Ease.OutQuad;
		public static bool defaultAutoKill = true;

		static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenComponent runner;

		/// <summary>
		/// SetCapacity ignores both capacities and returns itself, unlike DOTween, which sizes its
		/// tweener and sequence pools with them.
		/// </summary>
		class Init_ : IDOTweenInit { public IDOTweenInit SetCapacity(int t, int s) { return this; } }

		/// <summary>
		/// recycleAllByDefault is ignored here, while DOTween uses it to decide whether new tweens
		/// are recycled by default.
		/// </summary>
		public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
		{
			if (useSafeMode.HasValue) DOTween.useSafeMode = useSafeMode.Value;
			if (logBehaviour.HasValue) DOTween.logBehaviour = logBehaviour.Value;
			EnsureRunner();
			return new Init_();
		}

		static void EnsureRunner()
		{
			if (runner != null) return;
			if (!ReferenceEquals(runner, null)) runner = null;
			tweens.Clear();
			GameObject go = new GameObject("[DOTween]");
			Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<DOTweenComponent>();
		}

		internal static T Register<T>(T t) where T : Tween
		{
			EnsureRunner();
			t.ease = t is Sequence ? Ease.Linear : defaultEaseType;
			t.autoKill = defaultAutoKill;
			tweens.Add(t);
			return t;
		}

		internal static void Unregister(Tween t) { tweens.Remove(t); }

		/// <summary>
		/// An independent tween gets dt divided by Time.timeScale, which is unscaled time only
		/// while timeScale is above zero; at timeScale 0 it gets dt itself, which is 0, so it
		/// stops, whereas DOTween keeps independent tweens running on unscaled time.
		/// </summary>
		internal static void Update(float dt)
		{
			Tween[] snapshot = tweens.ToArray();
			foreach (Tween t in snapshot)
				if (t.active && t.parent == null) t.Step(t.isIndependentUpdate && Time.timeScale > 0f ? dt / Time.timeScale : dt);
			tweens.RemoveAll(t => !t.active);
		}

		internal static void RunnerDestroyed(DOTweenComponent c)
		{
			if (!ReferenceEquals(runner, c)) return;
			runner = null;
			tweens.Clear();
		}

		static TweenerOf<T> Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, System.Func<T, T, float, T> lerp, System.Func<T, T, T> add)
		{
			return Register(new TweenerOf<T>(getter, setter, endValue, duration, lerp, add));
		}

		internal static TweenerOf<float> ToFloat(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
		}
		internal static TweenerOf<Vector2> ToV2(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return Make(getter, setter, endValue, duration, (a, b, t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t), (a, b) => new Vector2(a.x + b.x, a.y + b.y));
		}
		internal static TweenerOf<Vector3> ToV3(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return Make(getter, setter, endValue, duration, (a, b, t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t), (a, b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z));
		}
		internal static TweenerOf<Color> ToColor(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return Make(getter, setter, endValue, duration, (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t), (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) { return ToFloat(getter, setter, endValue, duration); }
		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return Make(getter, setter, endValue, duration, (a, b, t) => (int)System.Math.Round(a + (b - a) * t), (a, b) => a + b);
		}
		public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) { return ToV2(getter, setter, endValue, duration); }
		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) { return ToV3(getter, setter, endValue, duration); }
		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) { return ToColor(getter, setter, endValue, duration); }

		public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{
			return ToFloat(() => getter().a, a => { Color c = getter(); c.a = a; setter(c); }, endValue, duration);
		}

		public static Sequence Sequence() { return Register(new Sequence()); }

		static bool Matches(Tween t, object targetOrId)
		{
			return t.active && t.parent == null && targetOrId != null && (Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId));
		}

		public static int Kill(object targetOrId, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray())
				if (Matches(t, targetOrId)) { t.Kill(complete, true); n++; }
			return n;
		}

		public static int KillAll(bool complete = false)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray())
				if (t.active && t.parent == null) { t.Kill(complete, true); n++; }
			return n;
		}

		/// <summary>
		/// withCallbacks is ignored here and in CompleteAll, while DOTween uses it to decide
		/// whether a Sequence's internal callbacks fire.
		/// </summary>
		public static int Complete(object targetOrId, bool withCallbacks = false)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray())
				if (Matches(t, targetOrId)) { t.Complete(); n++; }
			return n;
		}

		public static int CompleteAll(bool withCallbacks = false)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray())
				if (t.active && t.parent == null) { t.Complete(); n++; }
			return n;
		}

		public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
		{
			foreach (Tween t in tweens)
				if (Matches(t, targetOrId) && (!alsoCheckIfIsPlaying || t.isPlaying)) return true;
			return false;
		}

		public static int TotalPlayingTweens()
		{
			int n = 0;
			foreach (Tween t in tweens) if (t.active && t.parent == null && t.isPlaying) n++;
			return n;
		}
	}

	// Hidden object created on first use; steps every tween by the frame's simulated time.
	public class DOTweenComponent : MonoBehaviour
	{
		void Update() { DOTween.Update(Time.deltaTime); }
		void OnDestroy() { DOTween.RunnerDestroyed(this); }
	}
}
