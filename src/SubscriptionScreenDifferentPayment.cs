/*
 * Asks which payment method the user wanted, sends the choice as feedback, then moves to Thanks.
 */
using UnityEngine;
using Belsadex.Bravetor.Analytics;

public class SubscriptionScreenDifferentPayment : SubscriptionScreen
{
	public override Name ScreenName
	{
		get { return Name.DifferentPayment; }
	}

	public override void Show()
	{
		base.Show();

		// Input stays blocked until SendFeedback releases it.
		AppController.SetInputBlocked(true);
	}

	public void ON_CLICK_OPTION(int option)
	{
		SendFeedback(option);
	}

	private void SendFeedback(int option)
	{
		Hide();

		// Options 1 to 4 map to method names. Any other value sends no event but still goes to
		// Thanks.
		switch(option)
		{
			case 1:
				Events.Subscription.SendFeedbackDifferent("credit_card");
				break;
			case 2:
				Events.Subscription.SendFeedbackDifferent("bank_transfer");
				break;
			case 3:
				Events.Subscription.SendFeedbackDifferent("in_app_purchase");
				break;
			case 4:
				Events.Subscription.SendFeedbackDifferent("other");
				break;
		}

		controller.GoTo(Name.Thanks);
		AppController.SetInputBlocked(false);
	}
}
