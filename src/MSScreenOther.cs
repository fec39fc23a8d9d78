/*
 * A plain teaser for the "other" cancellation reason. Keep closes the flow, Cancel hands off to
 * ProcessCancel and Back returns to the previous screen. No analytics parameters are set here.
 */
using Belsadex.Bravetor.Analytics;
using Belsadex.Bravetor.UI.ManageSubscription;

public class MSScreenOther : MSScreen {

	public override MSScreen.Name ScreenName {
		get {
			return MSScreen.Name.CancellationOther;
		}
	}

	public override MSScreen.Category CategoryName {
		get {
			return MSScreen.Category.Cancellation_Teaser;
		}
	}

	#region callbacks
	
	public void ON_CLICK_KEEP() {
		Keep ();
	}

	public void ON_CLICK_CANCEL() {
		Cancel ();
	}
	
	public void ON_CLICK_BACK() {
		Back ();
	}
	
	#endregion


	// PRIVATE

	private void Keep() {
		// Closes without sending a teaser-result event.
		Close ();
	}
	
	private void Cancel() {
		ProcessCancel ();
	}
	
	private void Back() {
		controller.GoToPrevious ();
	}
}
