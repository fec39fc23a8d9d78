/*
 * Discount offer screen whose buy, terms and close buttons act on the subscription controller.
 */
using UnityEngine;
using Belsadex.Bravetor.Analytics;

public class SubscriptionScreenOffer : SubscriptionScreen
{
	public override Name ScreenName
	{
		get { return Name.Offer; }
	}

	public override void Show()
	{
		base.Show();

		Events.SetContextParam(Events.Context.Subscription, Events.Parameter.PaymentScreen, "payment_feedback_expensive");
		// Makes the offer the product that controller.Buy purchases. The paywall's Show switches
		// back to the original product.
		controller.payment.SetOfferForBuy();
	}

	public override void Hide()
	{
		base.Hide();
	}

	// Events

	public void ON_CLICK_BUY()
	{
		Buy();
	}

	public void ON_CLICK_TERMS()
	{
		OpenTermsURL();
	}

	public void ON_CLICK_CLOSE()
	{
		Hide();
		// Close ends the whole flow, not just this screen.
		controller.Hide();
	}

	private void Buy()
	{
		controller.Buy();
	}

	private void OpenTermsURL()
	{
		Events.Subscription.SendSubscriptionTos();
		Application.OpenURL(TERMS_URL);
	}

	private const string TERMS_URL = "https://www.learningapp.example/tos";
}
