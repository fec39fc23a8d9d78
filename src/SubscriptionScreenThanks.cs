/*
 * Final thanks screen. OK or back sends the thanks event, unregisters the back handler, hides the
 * flow and calls the controller's finish-cancel callback.
 */
using UnityEngine;
using Belsadex.Bravetor.Analytics;

public class SubscriptionScreenThanks : SubscriptionScreen
{
	public override Name ScreenName
	{
		get { return Name.Thanks; }
	}

	public override void Show()
	{
		base.Show();

		Events.Subscription.SendFeedbackThanksEnter();

		AppController.AddBack(Ok);
	}

	// Events

	public void ON_CLICK_OK()
	{
		Ok();
	}

	private void Ok()
	{
		Events.Subscription.SendFeedbackThanks();
		AppController.RemoveBack(Ok);
		controller.Hide();
		controller.CallOnFinishCancel();
	}
}
