/*
 * Animates the kids-mode character: a fast enough scroll release starts a scroll animation whose
 * speed follows the scroll velocity, and once that speed has stayed at its floor the character
 * returns to idle. Outside scrolling, the eyes blink at random intervals and look at the centre
 * after a stretch without input, then follow the pointer again on input. Update handles the speed
 * and the stop check, and LateUpdate handles blinking and idleness; both timers are reset while
 * the scroll animation runs.
 */
using UnityEngine;


public class KidsModeAnimations : MonoBehaviour
{
	private const float MIN_VEL_TO_SCROLL_ANIMATION = 70;
	private const int   MIN_TIME_TO_BLINK 			= 3;
    private const int 	MAX_TIME_TO_BLINK 			= 5;
    private const float MIN_TIME_TO_IDLE            = 3;

	public KidsModeController controller;

	public Animator animator;
	public EyeMovement leftEye;
	public EyeMovement rightEye;

	private float timeSinceLastBlink;
	private int timeToBlink;

	private bool m_isScrollAnimation;
	private bool m_idle;
	private float m_idleTime;
	private float m_animationStopTime;

	private void Start()
	{
		// The integer Random.Range excludes its maximum, so blink intervals are 3 or 4 seconds.
		timeToBlink = Random.Range(MIN_TIME_TO_BLINK, MAX_TIME_TO_BLINK);
	}
	
	private void Update () 
	{
		SetScrollAnimationSpeed();
		CheckAnimationStop();
	}
	
	private void LateUpdate()
	{
		RandomBlink();
		CheckIdle();
	}

    public void PlayIdle()
    {
    	leftEye.Enable(true);
    	rightEye.Enable(true);

        animator.speed = 1;
        animator.SetBool("Idle", true);

        m_isScrollAnimation = false;
    }

    public void PlayScroll()
    {
    	leftEye.Enable(false);
    	rightEye.Enable(false);
     
        animator.SetBool("Idle", false);
        animator.SetTrigger("Scroll");

        m_isScrollAnimation = true;
    }
   
   	public void PlayBlink()
	{
		leftEye.Blink();
		rightEye.Blink();
	}

	public void PlayLookAtCenter()
	{
		leftEye.ChangeState(EyeMovement.EyeState.LOOK_CENTER);
		rightEye.ChangeState(EyeMovement.EyeState.LOOK_CENTER);
	}

	public void OnScrollDragStop()
	{
		if (Mathf.Abs(controller.scroll.GetVelocity()) >= MIN_VEL_TO_SCROLL_ANIMATION)
		{
			m_animationStopTime = 0f;

			if (!m_isScrollAnimation)
			{
				// The slider sound plays only when a new scroll animation starts, not on each fast
				// drag during one.
				Belsadex.Bravetor.Core.Audio.AudioEngine.Sound("KidsMode/Slider", "Slider", ".mp3").Play(true);

				PlayScroll();
			}
		}
	}

	private void SetScrollAnimationSpeed()
	{
		if (m_isScrollAnimation)
		{
			// Speed is the absolute velocity divided by 50, with a floor of 0.1: velocity 200
			// gives 4, and velocity 3 gives 0.1.
			float vel = Mathf.Max(Mathf.Abs(controller.scroll.GetVelocity()) / 50, 0.1f);
			animator.speed = vel;
		}
	}

	private void RandomBlink()
	{
		if (m_isScrollAnimation)
		{
			timeSinceLastBlink = 0;
			return;
		}

		timeSinceLastBlink += Time.deltaTime;

		if (timeSinceLastBlink >= timeToBlink)
		{
			PlayBlink();

			timeSinceLastBlink = 0;
			timeToBlink = Random.Range(MIN_TIME_TO_BLINK, MAX_TIME_TO_BLINK);
		}
	}

	private void CheckIdle()
	{
		if (m_isScrollAnimation)
		{
			m_idleTime = 0f;
			return;
		}

		// Start counting when the player is idle
		if (!Input.anyKey && !m_idle)
			m_idleTime += Time.deltaTime;

		// Any key or mouse button, or any mouse movement, restarts the idle count; after more than
		// 3 quiet seconds the eyes turn to the centre once.
		if (Input.anyKey || Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
		{
			// Go back to follow mouse
			if (m_idle)
			{
				leftEye.ChangeState(EyeMovement.EyeState.FOLLOW_POINTER);
				rightEye.ChangeState(EyeMovement.EyeState.FOLLOW_POINTER);
			}

			m_idleTime = 0f;
			m_idle = false;
		}
		else if (m_idleTime > MIN_TIME_TO_IDLE)
		{
			// Start idle animation
			if (!m_idle)
			{
				leftEye.ChangeState(EyeMovement.EyeState.LOOK_CENTER);
				rightEye.ChangeState(EyeMovement.EyeState.LOOK_CENTER);
			}

			m_idle = true;
		}
	}

	private void CheckAnimationStop()
	{
		// The floor speed must add up to more than 0.2 seconds; this timer resets only when a new
		// fast drag stops.
		if (m_isScrollAnimation && animator.speed <= 0.1f)
		{
			m_animationStopTime += Time.deltaTime;

			if (m_animationStopTime > 0.2f)
			{
				PlayIdle();
			}
		}
	}
}
