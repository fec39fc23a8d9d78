/*
 * Base for each subscription screen. Setup stores the controller and registers the screen in the
 * controller's screensDict under ScreenName, and Show and Hide toggle the GameObject.
 */
using UnityEngine;

public abstract class SubscriptionScreen : MonoBehaviour
{
	public enum Name
	{
		Cancel,
		DifferentPayment,
		Feedback,
		Thanks,
		Error,
		Welcome,
		PayMain,
		PayOnBoarding,
		Galrotro,
		Offer,
		EID243_PaywallStarter,
		EID243_Welcome,
		StripeForm,
	}

	abstract public Name ScreenName { get; }

	[ReadOnly]
	public SubscriptionController controller;

	public virtual void Setup(SubscriptionController controller)
	{
		this.controller = controller;
		AddToDictionary();
	}

	public virtual void Show()
	{
		gameObject.SetActive (true);
	}

	public virtual void Hide()
	{
		gameObject.SetActive (false);
	}

	private void AddToDictionary()
	{
		// Dictionary.Add throws on a duplicate key, so two screens with the same ScreenName cannot
		// both be set up.
		controller.screensDict.Add (this.ScreenName, this);
	}
}
