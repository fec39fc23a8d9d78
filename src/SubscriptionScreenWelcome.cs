/*
 * Welcome screen offering share or skip. Both buttons stop the SubscriptionWelcome sound first and
 * then call the controller's share component. It also provides public helpers for repositioning
 * objects and for DOTween scale and move animations.
 */
using UnityEngine;
using DG.Tweening;
using Belsadex.Bravetor.Core.Audio;

public class SubscriptionScreenWelcome : SubscriptionScreen
{
	public GameObject shareText;
	public GameObject shareButton;
	public GameObject skipButton;

	private bool m_shared;

	public override Name ScreenName
	{
		get { return Name.Welcome; }
	}

	public override void Show()
	{
		base.Show();

		AppController.AddBack(Skip);
	}

	public void ON_CLICK_SHARE()
	{
		AudioEngine.StopSound("SubscriptionWelcome");
		Share();
	}

	public void ON_CLICK_SKIP()
	{
		AudioEngine.StopSound("SubscriptionWelcome");
		Skip();
	}

	void Share()
	{
		controller.share.OnShare();
		m_shared = true;
	}

	void Skip()
	{
		controller.share.OnShareLater();
		// Only the skip path unregisters the back handler.
		AppController.RemoveBack(Skip);
	}

	/// <summary>
	/// Shifts the world position right by X and down by Y, so (0,0) with X 2 and Y 3 becomes
	/// (2,-3).
	/// </summary>
	public void Reset(GameObject go, float X, float Y)
	{
		Vector3 position = go.transform.position;
		position.x += X;
		position.y -= Y;
		go.transform.position = position;
	}

	public void ResetScale(GameObject go)
	{
		// Collapses to zero scale. scale() then tweens back to full size over timeAnimation
		// seconds.
		go.transform.localScale = new Vector3(0f,0f,0f);
	}

	public void scale(GameObject go, float timeAnimation)
	{
		go.transform.DOScale(new Vector3(1.0f,1.0f,1.0f), timeAnimation);
	}

	/// <summary>
	/// Tweens to the world-space destination over timeAnimation seconds using the given easing
	/// curve.
	/// </summary>
	public void moveToPosition(GameObject go, Vector3 destiny, float timeAnimation, Ease ease)
	{
		go.transform.DOMove(destiny, timeAnimation).SetEase(ease);
	}

	public void OnFinish()
	{
		Hide();
	}
}
