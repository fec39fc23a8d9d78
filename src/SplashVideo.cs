/*
 * Plays a splash video chosen by screen aspect ratio and raises OnEnd once it stops. Play picks a
 * path and hands it to VideoController. Stop is reached either through the controller's end event
 * or by a direct call; it halts playback, hides and disables the canvas group and fires OnEnd.
 * m_stopped keeps the end event and app resume from acting after a stop.
 */
using UnityEngine;

public class SplashVideo : MonoBehaviour
{
	#region Delegates
	public delegate void OnEndDelegate();
	#endregion

	#region Events
	public event OnEndDelegate OnEnd;
	#endregion

	#region Inspector
	[Header("Scripts")]
	public VideoController videoController;

	[Header("Objects")]
	public CanvasGroup canvasGroup;

	[Header("Paths")]
	public string videoPath_43;
	public string videoPath_169;
	#endregion

	#region Private attributes
	private string m_videoPath;
	private bool m_stopped;
	#endregion

	#region MonoBehaviour functions
	/// <summary>
	/// Subscription follows the enabled state, so videoController must be assigned before this
	/// component is enabled.
	/// </summary>
	private void OnEnable()
	{
		SubscribeEvents();
	}

	private void OnDisable()
	{
		UnsubscribeEvents();
	}
	#endregion

	#region Private functions
	private void SubscribeEvents()
	{
		videoController.OnVideoEnded += OnVideoEnded;
	}

	private void UnsubscribeEvents()
	{
		videoController.OnVideoEnded -= OnVideoEnded;
	}
	#endregion

	#region Public functions
	public void Play()
	{
		m_stopped = false;
		SetVideoPath();
		videoController.SetVideo( m_videoPath );
		canvasGroup.alpha = 1f;
	}

	public void Stop()
	{
		m_stopped = true;
		videoController.autoplay = false;
		if ( videoController.state == VideoController.State.Playing )
		{
			videoController.Stop();
		}
		canvasGroup.alpha = 0f;
		canvasGroup.blocksRaycasts = false;
		canvasGroup.interactable = false;

		// OnEnd fires on every Stop call, including direct ones, so calling Stop twice raises it
		// twice; only OnVideoEnded checks m_stopped.
		if ( OnEnd != null )
		{
			OnEnd();
		}
	}

	private void SetVideoPath()
	{
		// Ratios of 1.5 or more, e.g. 1920/1080 ≈ 1.78 or 3/2 = 1.5, use the 16:9 path; narrower
		// screens such as 4/3 ≈ 1.33 use the 4:3 path.
		float screenRatio = (float)Screen.width / (float)Screen.height;
		m_videoPath = videoPath_169;
		if ( screenRatio >= 1.5 )
		{
			m_videoPath = videoPath_169;
		}
		else if ( screenRatio >= 1.7 )
		{
			m_videoPath = videoPath_169;
		}
		else
		{
			m_videoPath = videoPath_43;
		}
	}
	#endregion

	#region Events
	private void OnVideoEnded()
	{
		if ( !m_stopped )
		{
			Stop();
		}
	}
	#endregion

	#region SO Events
	/// <summary>
	/// Runs on both pause and resume and ignores the flag: while not stopped, a paused or not-ready
	/// video is played again.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if ( !m_stopped )
		{
			if ( videoController.state == VideoController.State.Paused ||
				videoController.state == VideoController.State.NotReady )
			{
				videoController.Play();
			}
		}
	}
	#endregion
}
