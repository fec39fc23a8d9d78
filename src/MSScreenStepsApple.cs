/*
 * A cancellation-steps screen whose Continue closes the flow and whose Back returns to the
 * previous screen. It sets no analytics parameters and keeps no state.
 */
using Belsadex.Bravetor.UI.ManageSubscription;

public class MSScreenStepsApple : MSScreen {

	public override MSScreen.Name ScreenName {
		get {
			return MSScreen.Name.CancellationStepsApple;
		}
	}
	
	public override MSScreen.Category CategoryName {
		get {
			return MSScreen.Category.Cancellation_Steps;
		}
	}

	#region callbacks
	
	public void ON_CLICK_CONTINUE() {
		Continue ();
	}
	
	public void ON_CLICK_BACK() {
		Back ();
	}
	
	#endregion

	// PRIVATE
	
	private void Continue() {
		// Continue ends the flow here rather than moving to another screen.
		Close ();
	}
	
	private void Back() {
		controller.GoToPrevious ();
	}
}
