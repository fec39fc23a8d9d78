/*
 * Shows the user's email and the renewal date on the trial manage screen. Both are refreshed on
 * every Show. The screen leads to the trial details screen or back.
 */
using Belsadex.Bravetor.Analytics;
using UnityEngine.UI;

namespace Belsadex.Bravetor.UI.ManageSubscription {

	public class MySubscriptionTrial : MSScreen {

		public Text emailText;
		public Text subscriptionRenewDateText;

		public override MSScreen.Name ScreenName {
			get {
				return MSScreen.Name.MySubscriptionTrial;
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

		public void ON_CLICK_SEE_DETAILS() {
			// The details-enter event is sent before the controller switches to the trial details
			// screen.
			Events.SendSubscriptionDetailsEnter ();
			controller.GoTo(MSScreen.Name.MySubscriptionTrialDetails);
		}
		
		public void ON_CLICK_BACK() {
			controller.GoToPrevious();
		}
		
		#endregion

		// PRIVATE
		
		private void RefreshTexts() {
			User user = RalrezoManager.GetInstance ().user;
			// The user is read fresh from RalrezoManager on each refresh rather than kept in a
			// field.
			emailText.text = user.email;
			subscriptionRenewDateText.text = GetRenewDate();
		}
	}
}
