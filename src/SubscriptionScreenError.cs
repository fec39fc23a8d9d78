/*
 * Payment error screen offering retry or cancel. Retry asks the controller to buy again. Cancel,
 * also registered as the back action while the screen is shown, checks the active experiments in a
 * fixed order to pick where to go. It falls back to the feedback screen, or closes the flow when
 * the previous screen was the offer.
 */
using UnityEngine;
using Belsadex.Bravetor.Analytics;

public class SubscriptionScreenError : SubscriptionScreen
{
	public override Name ScreenName
	{
		get { return Name.Error; }
	}

	public override void Show()
	{
		base.Show();

		Events.SetContextParam(Events.Context.Subscription, Events.Parameter.PaymentScreen, "payment_error");
		AppController.AddBack(Cancel);
	}

	public void ON_CLICK_RETRY()
	{
		Retry();
	}

	public void ON_CLICK_CANCEL()
	{
		Cancel();
	}

	private void Retry()
	{
		controller.Buy();
		Events.Subscription.SendSubscriptionRetry();
	}

	private void Cancel()
	{
		// Unregisters itself first so a later back press does not run Cancel again.
		AppController.RemoveBack(Cancel);

		Events.Subscription.SendPurchaseCancel();

		// EID243 only applies during onboarding. Elsewhere the later checks run.
		if (ExperimentMgr.GetInstance().inExperiment("EID243") && AppController.GetInstance().appScreen == AppScreen.OnBoarding)
		{
			controller.GoTo (Name.EID243_Welcome);
			return;
		}

		if (ExperimentMgr.GetInstance().inExperiment("NoCancelPaywall"))
		{
			Hide();
			controller.CallOnFinishCancel();
			return;
		}

		// The sub-flags are tried in the order PaymentReferral, Launcher,
		// PaymentFeedbackExpensive, and the first active one wins. If none is active, the default
		// handling below runs.
		if (ExperimentMgr.GetInstance().inExperiment("RedirectCancelPaymentButton"))
		{
			var menuExperiment = ExperimentMgr.GetInstance().getExperiment("RedirectCancelPaymentButton");
			if (menuExperiment.ToJSON("PaymentReferral").ToBoolean("active", false))
			{
				Hide();

				ReferralController.Create("payment_error");
				// Finishing the cancel waits until the referral screen is destroyed.
				ReferralController.OnDestroy += delegate {
					controller.CallOnFinishCancel();
				};
				return;
			}
			if (menuExperiment.ToJSON("Launcher").ToBoolean("active", false))
			{
				Hide();
				controller.CallOnFinishCancel();
				return;
			}
			if (menuExperiment.ToJSON("PaymentFeedbackExpensive").ToBoolean("active", false))
			{
				Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Reason, "expensive");
				Events.Subscription.SendFeedback();
				// The offer screen is shown only when the payment has an offer. Otherwise the flow
				// goes to Thanks.
				if (controller.payment.HaveOffer())
				{
					Events.Subscription.SendFeedbackExpensiveEnter();
					controller.GoTo (Name.Offer);
				}
				else
				{
					controller.GoTo (Name.Thanks);
				}
				return;
			}
		}
		// En el caso de que vaya directamente a la oferta no quiero que le sea presentada otra vez
		if (controller.GetPreviousScreen().ScreenName == Name.Offer)
		{
			Hide();
			controller.Hide();
		}
		else
		{
			controller.GoTo (Name.Feedback);
		}
	}
}
