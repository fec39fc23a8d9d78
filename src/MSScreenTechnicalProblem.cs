/*
 * A teaser for the technical-problem reason that offers two remedies and labels the Continue
 * button according to the chosen one. Show and each option click refresh that label. Continue
 * closes the flow and, when online, records the Result and opens a help web view at the help URL
 * or at its new-request page. Cancel records continue_cancellation and passes to ProcessCancel.
 */
using Belsadex.Bravetor.Analytics;
using Belsadex.Bravetor.UI.ManageSubscription;
using UnityEngine.UI;

public class MSScreenTechnicalProblem : MSScreen {

	public Text continueLabel;

	/// <summary>
	/// Defaults to 1, so the label and Continue action have a valid option even if none was
	/// clicked.
	/// </summary>
	private int option = 1;
	
	public override MSScreen.Name ScreenName {
		get {
			return MSScreen.Name.CancellationTechnicalProblem;
		}
	}
	
	public override MSScreen.Category CategoryName {
		get {
			return MSScreen.Category.Cancellation_Teaser;
		}
	}

	#region callbacks
	
	public void ON_CLICK_CONTINUE() {
		Continue ();
	}
	
	public void ON_CLICK_CANCEL() {
		Cancel ();
	}
	
	public void ON_CLICK_BACK() {
		Back ();
	}

	public void ON_CLICK_OPTION(int optionID) {
		option = optionID;
		RefreshLocalizations ();
	}

	#endregion

	public override void Show () {
		base.Show ();

		RefreshLocalizations ();
	}

	// PRIVATE	

	private void RefreshLocalizations() {
		// Only options 1 and 2 have labels. Any other value leaves the label text unchanged.
		switch(option) {
		case 1:
			continueLabel.text = Localization.GetText ("subscriptionManagement.cancellation.technicalProblem.option1.continue");
			break;
		case 2:
			continueLabel.text = Localization.GetText ("subscriptionManagement.cancellation.technicalProblem.option2.continue");
			break;
		}
	}
	
	private void Continue() {
		// The flow is closed before the web view is created, so the help page opens with no manage
		// screen behind it.
		Close ();

		bool hasInternetConnection = NetworkMgr.GetInstance().HasInternetConnection();

		// Without a connection no web view opens and no Result is set here.
		if(hasInternetConnection) {
			switch(option) {
			case 1:
				Events.SetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Result, "check_help");
				ZendeskWebViewController.Create().Show(ZendeskWebViewController.GetZendeskURL(), null);
				break;
			case 2:
				Events.SetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Result, "contact_support");
				// Option 2 appends "/requests/new" to the help URL to open its new-request page
				// directly.
				ZendeskWebViewController.Create().Show(ZendeskWebViewController.GetZendeskURL()+"/requests/new", null);
				break;
			}
		}

		// Sent whether or not a connection was available.
		Events.ManagementSubscription.SendCancellationTeaserResult ();
	}
	
	private void Cancel() {
		Events.SetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Result, "continue_cancellation");
		Events.ManagementSubscription.SendCancellationTeaserResult ();
		ProcessCancel ();
	}
	
	private void Back() {
		controller.GoToPrevious ();
	}
}
