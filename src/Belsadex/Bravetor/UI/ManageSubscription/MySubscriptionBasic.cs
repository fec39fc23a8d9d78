/*
 * Shows the signed-in user's email on the basic-plan manage screen and offers an upgrade path.
 * Each Show rereads the user from RalrezoManager, so the text follows the current account. The
 * upgrade button leaves this flow and opens the subscription payment screens, with the analytics
 * context filled in first.
 */
using Belsadex.Bravetor.Analytics;
using UnityEngine.UI;

namespace Belsadex.Bravetor.UI.ManageSubscription {

	public class MySubscriptionBasic : MSScreen {

		public Text emailText;

		public override MSScreen.Name ScreenName {
			get {
				return MSScreen.Name.MySubscriptionBasic;
			}
		}
		
		public override MSScreen.Category CategoryName {
			get {
				return MSScreen.Category.Manage_Subscription;
			}
		}

		public override void Show () {
			base.Show ();
			RefreshTexts ();
		}

		#region callbacks
		
		public void ON_CLICK_GO_PREMIUM() {
			Close();
			// The Subscription context is reset before the three parameters are set, so values
			// left over from an earlier purchase flow don't mix into the events the payment
			// screens send.
			Events.ResetContextParams(Events.Context.Subscription);
			Events.SetContextParam (Events.Context.Subscription, Events.Parameter.Source, "parents");
			Events.SetContextParam (Events.Context.Subscription, Events.Parameter.Feature, "manage_subscription");
			Events.SetContextParam (Events.Context.Subscription, Events.Parameter.PaymentScreen, "manage_subscription_basic");
			SubscriptionController.GetInstance().Show(true, SubscriptionScreen.Name.PayMain, null);
		}
		
		public void ON_CLICK_BACK() {
			controller.GoToPrevious();
		}
		
		#endregion


		// PRIVATE

		private void RefreshTexts() {
			User user = RalrezoManager.GetInstance ().user;
			emailText.text = user.email;
		}
	}
}
