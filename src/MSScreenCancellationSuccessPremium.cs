/*
 * Screen shown after a premium cancellation, and the first screen the controller opens for the
 * "canceled" status. Show fills in the user's email and an info text whose #EXPIRATION_DATE# token
 * is replaced by the base class's renew date. The premium button closes this flow, prepares the
 * Subscription analytics context and opens the payment screen; back steps to the previous screen,
 * or closes the flow when there is none.
 */
using Belsadex.Bravetor.Analytics;
using Belsadex.Bravetor.UI.ManageSubscription;
using System;
using UnityEngine.UI;

public class MSScreenCancellationSuccessPremium : MSScreen
{
	public Text emailLabel;

	public Text infoLabel;

	public override MSScreen.Name ScreenName
	{
		get
		{
			return MSScreen.Name.CancellationSuccessPremium;
		}
	}

	public override MSScreen.Category CategoryName
	{
		get
		{
			return MSScreen.Category.Cancellation_Success;
		}
	}

	public override void Show()
	{
		base.Show();
		this.SetLocalization();
	}

	public void ON_CLICK_PREMIUM()
	{
		this.GoPremium();
	}

	public void ON_CLICK_BACK()
	{
		this.controller.GoToPrevious();
	}

	/// <summary>
	/// The context is reset and refilled before SubscriptionController.Show, tagging the source
	/// screen as cancellation_success_premium.
	/// </summary>
	private void GoPremium()
	{
		base.Close();
		Events.ResetContextParams(Events.Context.Subscription);
		Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Source, "parents");
		Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Feature, "manage_subscription");
		Events.SetContextParam(Events.Context.Subscription, Events.Parameter.PaymentScreen, "cancellation_success_premium");
		SubscriptionController.GetInstance().Show(true, SubscriptionScreen.Name.PayMain, null);
	}

	private void SetLocalization()
	{
		User user = RalrezoManager.GetInstance().user;
		this.emailLabel.text = user.email;
		string text = Localization.GetText("subscriptionManagement.mysubscription.canceledPremium.info");
		text = text.Replace("#EXPIRATION_DATE#", base.GetRenewDate());
		this.infoLabel.text = text;
	}
}
