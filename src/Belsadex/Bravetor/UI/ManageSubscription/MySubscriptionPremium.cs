/*
 * Shows the user's email and renewal date on the premium manage screen. Both texts are refilled on
 * every Show. The screen leads on to the premium details screen or back to the previous screen.
 */
using Belsadex.Bravetor.Analytics;
using UnityEngine.UI;

namespace Belsadex.Bravetor.UI.ManageSubscription {

	public class MySubscriptionPremium : MSScreen {

		public Text emailText;
		public Text subscriptionRenewDateText;

		public override MSScreen.Name ScreenName {
			get {
				return MSScreen.Name.MySubscriptionPremium;
			}
		}
		
		public override MSScreen.Category CategoryName {
			get {
				return MSScreen.Category.Manage_Subscription;
			}
		}

		public override void Show () {
			base.Show ();
			// Texts are refilled on each Show, after base.Show, rather than being set once.
			RefreshTexts ();
		}

		#region callbacks

		public void ON_CLICK_SEE_DETAILS() {
			// The details-enter event is sent before the controller switches screens.
			Events.SendSubscriptionDetailsEnter ();
			controller.GoTo(MSScreen.Name.MySubscriptionPremiumDetails);
		}
		
		public void ON_CLICK_BACK() {
			controller.GoToPrevious();
		}
		
		#endregion

		// PRIVATE
		
		private void RefreshTexts() {
			User user = RalrezoManager.GetInstance ().user;
			emailText.text = user.email;
			subscriptionRenewDateText.text = GetRenewDate();
		}
	}
}
