/*
 * Runs a teaser popup that either closes or leads on to a reward or the paywall. Both paths
 * unregister the back handler, destroy the teaser and raise the static OnDestroy event.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeaserMgr : MonoBehaviour
{
    public delegate void OnDestroyDelegate();
    public static event OnDestroyDelegate OnDestroy;

	[HideInInspector]
	public string source;

	[HideInInspector]
	public string feature;

	[HideInInspector]
	public bool ShowPayWall = true;

	private void Start()
	{
		Setup();
	}

	private void Setup()
	{
		AppController.AddBack(OnBackPressed);
	}

	public void OnBackPressed()
	{
		Belsadex.Bravetor.Analytics.Events.Teaser.SendTeaserExit(source, feature);
		AppController.RemoveBack(OnBackPressed);
		Destroy(gameObject);

		if (OnDestroy != null)
		{
			OnDestroy();
		}
	}

	/// <summary>
	/// When ShowPayWall is set, a rate-us reward is tried first, then an invitation reward, and
	/// only if neither starts is the paywall shown, without parental control.
	/// </summary>
	public void OnButtonPressed()
	{
		AppController.RemoveBack(OnBackPressed);

		if (ShowPayWall)
		{
			bool isRateUsReward = false;
			bool isInvitationReward = false;

			isRateUsReward = RateUsRewardController.TryCreate();

			if(!isRateUsReward)
			{
				isInvitationReward = ReferralController.TryCreate(source, feature);
			}

			if(!isInvitationReward && !isRateUsReward)
			{
				SubscriptionController.GetInstance().Show(false);
			}
		}
		
		// Runs whether or not the paywall was requested.
		Destroy(gameObject);

		if (OnDestroy != null)
		{
			OnDestroy();
		}
	}
}
