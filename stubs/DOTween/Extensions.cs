// Stand-in for DOTween's settings, control and shortcut extension methods (DG.Tweening).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			if (t != null && !t.startupDone) { t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops; t.loopType = loopType; }
			return t;
		}
		public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null && !t.startupDone) t.delay = delay; return t; }
		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (t != null && !t.startupDone) t.isRelative = isRelative; return t; }
		public static T SetId<T>(this T t, object id) where T : Tween { if (t != null) t.id = id; return t; }
		public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null) t.target = target; return t; }
		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { if (t != null) t.autoKill = autoKillOnCompletion; return t; }
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.isIndependentUpdate = isIndependentUpdate; return t; }
		/// <summary>
		/// updateType is ignored, so every tween steps in the runner's Update, while DOTween steps
		/// Late and Fixed tweens in LateUpdate and FixedUpdate.
		/// </summary>
		public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween { if (t != null) t.isIndependentUpdate = isIndependentUpdate; return t; }
		/// <summary>
		/// Only delay, ease, loops, loop type, id and onComplete are copied here, while DOTween's
		/// SetAs also applies the other settings and callbacks a TweenParams holds.
		/// </summary>
		public static T SetAs<T>(this T t, TweenParams p) where T : Tween
		{
			if (t == null || p == null) return t;
			t.delay = p.delay;
			if (p.ease != Ease.Unset) t.ease = p.ease;
			t.loops = p.loops; t.loopType = p.loopType;
			if (p.id != null) t.id = p.id;
			if (p.onComplete != null) t.onComplete = p.onComplete;
			return t;
		}

		public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onPlay = action; return t; }
		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }
		public static T OnPause<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onPause = action; return t; }
		public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onRewind = action; return t; }
		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStepComplete = action; return t; }
	}

	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false) { if (t != null && t.parent == null) t.Kill(complete, true); }
		public static void Complete(this Tween t) { if (t != null && t.parent == null) t.Complete(); }
		/// <summary>
		/// withCallbacks is ignored here and in DOComplete, while DOTween uses it to decide whether
		/// a Sequence's internal callbacks fire.
		/// </summary>
		public static void Complete(this Tween t, bool withCallbacks) { Complete(t); }

		public static T Play<T>(this T t) where T : Tween
		{
			if (t == null || !t.active || t.parent != null) return t;
			bool was = t.isPlaying;
			t.isPlaying = true;
			if (!was && t.playedOnce && t.onPlay != null) t.onPlay();
			return t;
		}
		public static T Pause<T>(this T t) where T : Tween
		{
			if (t == null || !t.active || t.parent != null || !t.isPlaying) return t;
			t.isPlaying = false;
			if (t.onPause != null) t.onPause();
			return t;
		}
		public static void TogglePause(this Tween t) { if (t != null && t.isPlaying) t.Pause(); else t.Play(); }
		public static void PlayForward(this Tween t) { if (t != null) { t.isBackwards = false; t.Play(); } }
		public static void PlayBackwards(this Tween t) { if (t != null) { t.isBackwards = true; t.Play(); } }

		public static void Rewind(this Tween t, bool includeDelay = true)
		{
			if (t == null || !t.active || t.parent != null) return;
			t.isPlaying = false;
			GoToStart(t, includeDelay);
			if (t.onRewind != null) t.onRewind();
		}

		public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
		{
			if (t == null || !t.active || t.parent != null) return;
			if (changeDelayTo >= 0f) t.delay = changeDelayTo;
			GoToStart(t, includeDelay);
			t.isBackwards = false;
			t.isPlaying = true;
			t.playedOnce = false;
		}

		static void GoToStart(Tween t, bool includeDelay)
		{
			Sequence s = t as Sequence;
			if (s != null) s.ResetChildren();
			if (t.startupDone) { t.completedLoops = 0; t.position = 0f; t.GotoFull(0f, false); }
			t.completedLoops = 0; t.position = 0f; t.isComplete = false;
			t.elapsedDelay = includeDelay ? 0f : t.delay;
		}

		public static void Goto(this Tween t, float to, bool andPlay = false)
		{
			if (t == null || !t.active || t.parent != null) return;
			t.elapsedDelay = t.delay;
			t.GotoFull(to, true);
			t.isPlaying = andPlay && !t.isComplete;
		}

		public static bool IsActive(this Tween t) { return t != null && t.active; }
		public static bool IsPlaying(this Tween t) { return t != null && t.active && t.isPlaying; }
		public static bool IsComplete(this Tween t) { return t != null && t.isComplete; }
		public static bool IsBackwards(this Tween t) { return t != null && t.isBackwards; }
		public static float Duration(this Tween t, bool includeLoops = true)
		{
			if (t == null) return 0f;
			return includeLoops ? (t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops) : t.duration;
		}
		public static float Elapsed(this Tween t, bool includeLoops = true) { return t == null ? 0f : includeLoops ? t.Full : t.position; }
		public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
		{
			if (t == null || t.duration <= 0f) return 1f;
			return includeLoops ? (t.loops < 0 ? t.position / t.duration : t.Full / t.FullDuration) : t.position / t.duration;
		}
		public static int CompletedLoops(this Tween t) { return t == null ? 0 : t.completedLoops; }

		public static CustomYieldInstruction WaitForCompletion(this Tween t) { return new TweenWait(t); }

		class TweenWait : CustomYieldInstruction
		{
			readonly Tween t;
			public TweenWait(Tween t) { this.t = t; }
			public override bool keepWaiting { get { return t != null && t.active && !t.isComplete; } }
		}
	}

	public static class ShortcutExtensions
	{
		static T On<T>(T t, object target) where T : Tween { t.target = target; return t; }

		// Transform
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{ return On(DOTween.ToV3(() => target.position, x => target.position = x, endValue, duration), target); }
		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{ return On(DOTween.ToFloat(() => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration), target); }
		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{ return On(DOTween.ToFloat(() => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration), target); }
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{ return On(DOTween.ToV3(() => target.localPosition, x => target.localPosition = x, endValue, duration), target); }
		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{ return On(DOTween.ToFloat(() => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration), target); }
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{ return On(DOTween.ToFloat(() => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration), target); }
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{ return On(DOTween.ToV3(() => target.localScale, x => target.localScale = x, endValue, duration), target); }
		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{ return DOScale(target, new Vector3(endValue, endValue, endValue), duration); }
		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{ return On(DOTween.ToFloat(() => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration), target); }
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{ return On(Rotate(() => target.eulerAngles, x => target.eulerAngles = x, endValue, duration, mode), target); }
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{ return On(Rotate(() => target.localEulerAngles, x => target.localEulerAngles = x, endValue, duration, mode), target); }

		/// <summary>
		/// WorldAxisAdd and LocalAxisAdd only add endValue to the Euler angles here, while DOTween
		/// turns the object about world or local axes.
		/// </summary>
		static Tweener Rotate(DG.Tweening.Core.DOGetter<Vector3> getter, DG.Tweening.Core.DOSetter<Vector3> setter, Vector3 endValue, float duration, RotateMode mode)
		{
			var t = DOTween.ToV3(getter, setter, endValue, duration);
			if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd) t.isRelative = true;
			else if (mode == RotateMode.Fast)
				t.resolveEnd = (s, e) => new Vector3(s.x + Shortest(e.x - s.x), s.y + Shortest(e.y - s.y), s.z + Shortest(e.z - s.z));
			return t;
		}
		static float Shortest(float d) { d %= 360f; if (d > 180f) d -= 360f; if (d < -180f) d += 360f; return d; }

		// RectTransform
		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{ return On(DOTween.ToV2(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration), target); }
		public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{ return On(DOTween.ToV2(() => target.sizeDelta, x => target.sizeDelta = x, endValue, duration), target); }
		/// <summary>
		/// randomness is ignored and the seed is fixed, so every call shakes in the same fully
		/// random directions, while DOTween draws new directions each time and lets randomness
		/// limit how far each one turns from the last.
		/// </summary>
		public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			var t = DOTween.ToV2(() => target.anchoredPosition, x => target.anchoredPosition = x, Vector2.zero, duration);
			int shakes = Math.Max(1, (int)(vibrato * duration));
			var rnd = new System.Random(12345);
			float[] angles = new float[shakes + 1];
			for (int i = 0; i <= shakes; i++) angles[i] = (float)(rnd.NextDouble() * Math.PI * 2);
			t.evaluate = (s, p) =>
			{
				if (p >= 1f) return s;
				int i = Math.Min(shakes, (int)(p * shakes));
				float amp = strength * (fadeOut ? 1f - p : 1f);
				return new Vector2(s.x + amp * (float)Math.Cos(angles[i]), s.y + amp * (float)Math.Sin(angles[i]));
			};
			return On(t, target);
		}

		// UI and rendering
		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{ return On(DOTween.ToFloat(() => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration), target); }
		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{ return On(DOTween.ToColor(() => target.color, x => target.color = x, endValue, duration), target); }
		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{ return On(DOTween.ToFloat(() => target.alpha, a => target.alpha = a, endValue, duration), target); }
		public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
		{ return On(DOTween.ToFloat(() => target.orthographicSize, x => target.orthographicSize = x, endValue, duration), target); }

		public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
		public static int DOComplete(this Component target, bool withCallbacks = false) { return DOTween.Complete(target, withCallbacks); }
	}
}
