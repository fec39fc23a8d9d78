/*
 * The cancellation questionnaire. The user picks a reason, and Continue becomes usable only after
 * a toggle is clicked. Continue maps the chosen option to an analytics reason and to the matching
 * teaser screen, sends the questionnaire-result and teaser-enter events, and navigates there. Keep
 * sends the result with an empty reason and closes the flow.
 */
using Belsadex.Bravetor.Analytics;
using Belsadex.Bravetor.UI.ManageSubscription;
using UnityEngine;
using UnityEngine.UI;

public class MSScreenQuestionary : MSScreen {

	public Button continueButton;

	/// <summary>
	/// -1 means no choice yet. The field is never reset, so a choice from an earlier showing
	/// carries over to the next.
	/// </summary>
	private int option = -1;
	
	public override MSScreen.Name ScreenName {
		get {
			return MSScreen.Name.CancellationQuestionary;
		}
	}
	
	public override MSScreen.Category CategoryName {
		get {
			return MSScreen.Category.Cancellation_Questionary;
		}
	}

	#region callbacks
	
	public void ON_CLICK_KEEP() {
		Keep ();
	}
	
	public void ON_CLICK_CONTINUE() {
		Continue ();
	}
	
	public void ON_CLICK_BACK() {
		Back ();
	}

	public void ON_CLICK_TOGGLE() {
		// Enabling happens on any toggle click. The chosen value itself arrives separately through
		// ON_CLICK_OPTION.
		continueButton.interactable = true;
	}

	public void ON_CLICK_OPTION(int optionID) {
		option = optionID;
	}

	#endregion

	public override void Show () {
		base.Show ();

		// Only disables when nothing has been chosen. Once a choice exists, the button keeps its
		// previous state.
		if (option == -1)
			continueButton.interactable = false;
	}
	
	// PRIVATE
	
	private void Keep() {
		Events.SetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Reason, string.Empty);
		Events.ManagementSubscription.SendQuestionaryResult ();
		Close ();
	}
	
	private void Continue() {
		// Falls back to the "other" screen. An option outside 1 to 6, such as -1, navigates there
		// without setting a Reason.
		MSScreen.Name screenName = MSScreen.Name.CancellationOther;

		// Each case sets both the analytics reason and the target screen. For example, option 3
		// records "technical_problem" and opens CancellationTechnicalProblem.
		switch(option) {
		case 1:
			Events.SetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Reason, "not_all_features");
			screenName = MSScreen.Name.CancellationNotAllFeatures;
			break;
		case 2:
			Events.SetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Reason, "prefer_free");
			screenName = MSScreen.Name.CancellationPreferFree;
			break;
		case 3:
			Events.SetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Reason, "technical_problem");
			screenName = MSScreen.Name.CancellationTechnicalProblem;
			break;
		case 4:
			Events.SetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Reason, "save_money");
			screenName = MSScreen.Name.CancellationSaveMoney;
			break;
		case 5:
			Events.SetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Reason, "not_engaged");
			screenName = MSScreen.Name.CancellationNotEngaged;
			break;
		case 6:
			Events.SetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Reason, "other");
			screenName = MSScreen.Name.CancellationOther;
			break;
		}

		// Result and Reason must both be set before the result event is sent. The teaser-enter
		// event goes out before GoTo switches screens.
		Events.SetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Result, "continue_cancellation");
		Events.ManagementSubscription.SendQuestionaryResult();
		Events.ManagementSubscription.SendCancellationTeaserEnter();
		controller.GoTo (screenName);
	}
	
	private void Back() {
		controller.GoToPrevious ();
	}
}
