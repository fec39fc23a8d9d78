/*
 * Drives a frame-based clip on a letter object through the SHOWS, TOUCH and IDLE sequences, and
 * counts taps and idle time. StartAnimation plays SHOWS once. When a once-played SHOWS or TOUCH
 * stops, OnAnimationEnd switches to a looping IDLE. A BoxCollider2D is added once the clip passes
 * frame 1. Update then raycasts each mouse press against any 2D collider to play TOUCH and count
 * it. When the touches or the touched time pass their limits, the object tweens 500 units along X
 * in one second and the counters reset, while static events report each clip start, clip end, idle
 * timeout and finished slide.
 */
using System;
using UnityEngine;

using DG.Tweening;
using UnityEngine.SceneManagement;

public class LetterAnimationController : MonoBehaviour
{
	public delegate void OnAnimationClipDelegate(string clipName);

	public delegate void OnAnimationDelegate();

	public FTRuntime.SwfClipController AnimatorController;

	/// <summary>
	/// With the default of 3, the fourth counted touch triggers the slide, because the check is
	/// strictly greater.
	/// </summary>
	public int MaxTouches = 3;

	/// <summary>
	/// Compared against m_timePassed, which only grows after the first touch, so this limit counts
	/// from the first tap and not from StartAnimation.
	/// </summary>
	public float MaxTimeStandingBy = 80f;

	/// <summary>
	/// Seconds without any touch, after the animation has started, before OnTimeout is raised.
	/// </summary>
	public float Timeout = 4f;

	public Ease type;

	private bool m_animationStarted;

	private bool m_colliderAdded;

	private int m_numTouches;

	private float m_timePassed;

	private float m_timePassedWithoutTouch;

	private bool m_animationFinished;

	public static event LetterAnimationController.OnAnimationClipDelegate OnBeginAnimation;

	public static event LetterAnimationController.OnAnimationClipDelegate OnEndAnimation;

	public static event LetterAnimationController.OnAnimationDelegate OnTimeout;

    public static event LetterAnimationController.OnAnimationDelegate OnFinishAnimation;

    private void Start()
	{
		// Both handlers hook into AnimatorController and its clip, so these must be assigned
		// before Start runs.
		this.AnimatorController.OnStopPlayingEvent += new Action<FTRuntime.SwfClipController>(this.OnAnimationEnd);
		this.AnimatorController.clip.OnChangeCurrentFrameEvent += new Action<FTRuntime.SwfClip>(this.OnChangeFrame);
	}

	private void Update()
	{
		if (this.m_numTouches > 0)
		{
			this.m_timePassed += Time.deltaTime;
		}
		else if (this.m_animationStarted)
		{
			this.m_timePassedWithoutTouch += Time.deltaTime;
			// The counter goes back to zero only when OnTimeout has a listener. The event then
			// repeats every Timeout seconds until the first touch.
			if (this.m_timePassedWithoutTouch >= this.Timeout && LetterAnimationController.OnTimeout != null)
			{
				LetterAnimationController.OnTimeout();
				this.m_timePassedWithoutTouch = 0f;
			}
		}
		// Presses are ignored while TOUCH is the current sequence, which lasts until
		// OnAnimationEnd swaps in IDLE, so a touch cannot restart itself. A zero-direction raycast
		// returns whatever collider contains the clicked point.
		if (this.m_animationStarted && Input.GetMouseButtonDown(0) && !this.IsPlayingTouch())
		{
			RaycastHit2D raycastHit2D = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
			if (raycastHit2D.collider != null)
			{
				this.PlayAnimation("TOUCH");
				this.m_numTouches++;
			}
		}
		// m_animationFinished stops the tween from being started again on every frame of the
		// one-second slide. It is cleared only in OnComplete.
		if (!this.m_animationFinished && (this.m_numTouches > this.MaxTouches || this.m_timePassed > this.MaxTimeStandingBy))
		{
			this.m_animationFinished = true;
			base.transform.DOMoveX(base.transform.localPosition.x + 500f, 1f, false).SetEase(this.type).OnComplete(delegate
			{
				// m_animationStarted stays true, so touch counting and timeouts carry on after the
				// reset.
				this.m_numTouches = 0;
				this.m_timePassed = 0f;
				this.m_animationFinished = false;
				if (LetterAnimationController.OnFinishAnimation != null)
				{
					LetterAnimationController.OnFinishAnimation();
				}
			});
		}
	}

	public void StartAnimation()
	{
		// Repeated calls have no effect after the first, so SHOWS plays only once per component.
		if (!this.m_animationStarted)
		{
			this.m_animationStarted = true;
			this.AnimatorController.enabled = true;
			this.AnimatorController.clip.enabled = true;
			this.PlayAnimation("SHOWS");
		}
	}

	private void OnAnimationEnd(FTRuntime.SwfClipController controller)
	{
		if (LetterAnimationController.OnEndAnimation != null)
		{
			LetterAnimationController.OnEndAnimation(controller.clip.sequence);
		}
		// The end event is raised for every sequence, but only SHOWS and TOUCH chain into IDLE.
		// IDLE loops, so the controller's stop event is not expected from it.
		if (controller.clip.sequence == "SHOWS" || controller.clip.sequence == "TOUCH")
		{
			this.PlayAnimation("IDLE");
		}
	}

	private void OnChangeFrame(FTRuntime.SwfClip clip)
	{
		// The collider is created once, and only after StartAnimation has been called and the clip
		// has moved past frame 1.
		if (this.m_animationStarted && !this.m_colliderAdded && clip.currentFrame > 1)
		{
			this.m_colliderAdded = true;
			BoxCollider2D boxCollider2D = base.gameObject.AddComponent<BoxCollider2D>();
			// The minimum is checked by diagonal length, not per side. A 80x120 collider (about
			// 144) is kept even though its width is under 100, while 60x60 (about 85) becomes
			// 100x100.
			if (boxCollider2D.size.magnitude < new Vector2(100f, 100f).magnitude)
			{
				boxCollider2D.size = new Vector2(100f, 100f);
			}
		}
	}

	private void PlayAnimation(string animation)
	{
		this.AnimatorController.clip.sequence = animation;
		// Every sequence except IDLE plays once, which is what lets OnStopPlayingEvent fire and
		// move the clip on.
		this.AnimatorController.loopMode = FTRuntime.SwfClipController.LoopModes.Once;
		if (this.AnimatorController.clip.sequence == "IDLE")
		{
			this.AnimatorController.loopMode = FTRuntime.SwfClipController.LoopModes.Loop;
		}
		this.AnimatorController.Play(false);
		if (LetterAnimationController.OnBeginAnimation != null)
		{
			LetterAnimationController.OnBeginAnimation(animation);
		}
	}

	private bool IsPlayingTouch()
	{
		return this.AnimatorController.clip.sequence == "TOUCH";
	}
}
