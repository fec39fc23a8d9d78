/*
 * Asks why the user did not subscribe, records the reason and routes by it. Technical difficulties
 * and other open a new support request in a Zendesk web view. Different payment goes to its
 * follow-up screen, and expensive shows the offer when one exists.
 */
using UnityEngine;
using Belsadex.Bravetor.Analytics;

public class SubscriptionScreenFeedback : SubscriptionScreen
{
	public override Name ScreenName
	{
		get { return Name.Feedback; }
	}

	public override void Show()
	{
		base.Show();

		Events.Subscription.SendFeedbackEnter();
		// Input stays blocked until an option is handled. For options 1 and 4 it stays blocked
		// until OnCloseZendesk runs after the web view closes.
		AppController.SetInputBlocked(true);
	}

	public void ON_CLICK_FEEDBACK(int option)
	{
		SendFeedback(option);
	}

	private void SendFeedback(int option)
	{
		Hide();

		// Values outside 1 to 4 only hide this screen, leaving input blocked.
		switch(option)
		{
			case 1:
				// Thanks is shown before the support web view opens, and OnCloseZendesk goes to
				// Thanks again when it closes.
				controller.GoTo(Name.Thanks);
				Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Reason, "technical_difficulties");
				Events.Subscription.SendFeedback();
				ZendeskWebViewController.Create().Show(ZendeskWebViewController.GetZendeskURL() + "/requests/new", OnCloseZendesk);
				break;
			case 2:
				controller.GoTo(Name.DifferentPayment);
				Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Reason, "different_payment_method");
				Events.Subscription.SendFeedback();
				AppController.SetInputBlocked(false);
				break;
			case 3:
				Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Reason, "expensive");
				Events.Subscription.SendFeedback();
				if (controller.payment.HaveOffer())
				{
					Events.Subscription.SendFeedbackExpensiveEnter();
					controller.GoTo (Name.Offer);
				}
				else
				{
					controller.GoTo(Name.Thanks);
				}
				AppController.SetInputBlocked(false);
				break;
			case 4:
				Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Reason, "other");
				Events.Subscription.SendFeedback();
				ZendeskWebViewController.Create().Show(ZendeskWebViewController.GetZendeskURL() + "/requests/new", OnCloseZendesk);
				break;
		}
	}

	private void OnCloseZendesk()
	{
		AppController.SetInputBlocked(false);
		controller.GoTo(Name.Thanks);
	}
}
