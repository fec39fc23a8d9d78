/*
 * Fades the video controls out after timeToHide seconds without interaction while a video plays.
 * ON_CLICK_SHOW, a pause or a newly prepared video brings them back. The timer runs only while
 * m_enabled is set; prepare and play turn it on, and change, pause and ResetUI turn it off.
 */
using DG.Tweening;
using UnityEngine;

public class VideoAutoHide : VideoModule 
{
	#region VARIABLES
	private const float HIDE_TRANSITION_TIME = 0.5f;

	public float timeToHide;

	public CanvasGroup videoControls;
	public CanvasGroup touchHitbox;

	private float m_time;
	private bool m_hidden;
	private bool m_enabled = false;
	#endregion

	#region UNITY METHODS
	private void LateUpdate () 
	{
		CheckTime();
	}
	#endregion

	#region OVERRIDES
	public override void Setup ()
	{
		controller.OnVideoPrepared += OnVideoPrepared;
		controller.OnVideoChanged += OnVideoChanged;
		controller.OnVideoPlay += OnVideoPlay;
		controller.OnVideoPause += OnVideoPause;
	}

	public override void ResetUI ()
	{
		ResetTime();
		Hide(false);

		m_enabled = false;
	}
	#endregion

	#region PUBLIC METHODS

	public void ON_CLICK_SHOW()
	{
		if (m_enabled)
			Show();
	}

	#endregion

	#region VISIBILITY
	private void Show(bool animated = true)
	{
		ResetTime();
		if (animated)
			videoControls.DOFade(1f, HIDE_TRANSITION_TIME);
		else
			videoControls.alpha = 1.0f;

		// While the controls are shown, the hitbox lets touches through to them; while hidden, the
		// hitbox takes the touches.
		touchHitbox.interactable = false;
		touchHitbox.blocksRaycasts = false;

		m_hidden = false;
	}

	private void Hide(bool animated = true)
	{
		if (animated)
			videoControls.DOFade(0f, HIDE_TRANSITION_TIME);
		else
			videoControls.alpha = 0f;

		touchHitbox.interactable = true;
		touchHitbox.blocksRaycasts = true;

		m_hidden = true;
	}
	#endregion

	#region TIME MANAGEMENT
	private void ResetTime()
	{
		m_time = 0f;
	}

	private void CheckTime ()
	{
		if (!m_hidden && m_enabled)
		{
			m_time += Time.deltaTime;
			
			// With timeToHide 3, the controls fade 3 s after the last Show or play. Hide sets
			// m_hidden, which stops the count.
			if (m_time >= timeToHide)
			{
				Hide();
			}
		}
	}
	#endregion

	#region EVENTS
	private void OnVideoPrepared ()
	{
		m_enabled = true;
		Show();
	}

	private void OnVideoChanged (bool success)
	{
		m_enabled = false;
		Hide(false);
	}

	private void OnVideoPlay ()
	{
		m_enabled = true;
		ResetTime();
	}

	private void OnVideoPause ()
	{
		// Pausing shows the controls and stops the timer, so they stay up.
		m_enabled = false;
		Show();
	}
	#endregion
}
