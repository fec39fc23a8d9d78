/*
 * Lists plan name, renewal date and renewal price for a trial subscription, refilled on every
 * Show. Cancel logs the questionnaire-enter event and opens the cancellation questionnaire screen,
 * the same path the premium details screen takes.
 */
using Belsadex.Bravetor.Analytics;
using UnityEngine.UI;

namespace Belsadex.Bravetor.UI.ManageSubscription {

	public class MySubscriptionTrialDetails : MSScreen {

		public Text subscriptionPlanName;
		public Text subscriptionRenewDateText;
		public Text subscriptionRenewPriceText;

		public override MSScreen.Name ScreenName {
			get {
				return MSScreen.Name.MySubscriptionTrialDetails;
			}
		}
		
		public override MSScreen.Category CategoryName {
			get {
				return MSScreen.Category.Subscription_Details;
			}
		}

		public override void Show () {
			base.Show ();
			RefreshTexts ();
		}

		#region callbacks
		
		public void ON_CLICK_CANCEL() {
			Events.ManagementSubscription.SendQuestionaryEnter ();
			controller.GoTo(MSScreen.Name.CancellationQuestionary);
		}
		
		public void ON_CLICK_BACK() {
			controller.GoToPrevious();
		}

		#endregion


		// PRIVATE

		private void RefreshTexts() {
			// The values come from getters this class does not define, so nothing here caches
			// subscription data.
			subscriptionPlanName.text = GetPlanName();
			subscriptionRenewDateText.text = GetRenewDate();
			subscriptionRenewPriceText.text = GetRenewPrice();
		}
	}
}
