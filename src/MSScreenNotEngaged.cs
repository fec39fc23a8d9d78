/*
 * A cancellation teaser for the not-engaged reason that steps through feature panels in a
 * horizontal scroll rect. Show resets to the first panel. Continue tweens to each next panel and
 * swaps Continue for Cancel on the last one. Keep and Cancel set the Result parameter, send the
 * teaser-result event, and then either close the flow or pass to ProcessCancel.
 */
using DG.Tweening;
using Belsadex.Bravetor.Analytics;
using Belsadex.Bravetor.UI.ManageSubscription;
using UnityEngine;
using UnityEngine.UI;

public class MSScreenNotEngaged : MSScreen {

	public GameObject continueButton;
	public GameObject cancelButton;
	public ScrollRect scrollRect;

	/// <summary>
	/// Index of the panel in view, reset to 0 by Setup and advanced only by Continue.
	/// </summary>
	private int m_currentFeature;
	
	public override MSScreen.Name ScreenName {
		get {
			return MSScreen.Name.CancellationNotEngaged;
		}
	}
	
	public override MSScreen.Category CategoryName {
		get {
			return MSScreen.Category.Cancellation_Teaser;
		}
	}

	public override void Show () {
		base.Show ();
		Setup ();
	}


	#region callbacks

	public void ON_CLICK_KEEP() {
		Keep ();
	}
	
	public void ON_CLICK_CONTINUE() {
		Continue ();
	}
	
	public void ON_CLICK_CANCEL() {
		Cancel ();
	}
	
	public void ON_CLICK_BACK() {
		Back ();
	}
	
	#endregion


	// PRIVATE
	
	private void Setup() {
		// Buttons, scroll position and index are reset together so they agree when the screen is
		// shown again.
		continueButton.SetActive (true);
		cancelButton.SetActive (false);
		scrollRect.horizontalNormalizedPosition = 0;
		m_currentFeature = 0;
	}
	
	private void Keep() {
		// Result is set before the event is sent so the event reports this choice.
		Events.SetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Result, "keep_subscription");
		Events.ManagementSubscription.SendCancellationTeaserResult ();
		Close ();
	}
	
	private void Continue() {
		// A press on the last panel is ignored. The content needs at least one child, and with
		// exactly one, Cancel never shows.
		if (m_currentFeature != scrollRect.content.childCount-1) {
			m_currentFeature++;
			// Target anchored position is the content origin minus the child position, both in the
			// scroll rect's local space. A child 400 units right of the origin yields -400 on x,
			// which brings that child to the start.
			Vector2 scrollPosition = scrollRect.transform.InverseTransformPoint (scrollRect.content.position) - scrollRect.transform.InverseTransformPoint (scrollRect.content.GetChild(m_currentFeature).position);
			// Killing the "Scroll" tween first keeps overlapping presses from running competing
			// tweens on the same property.
			DOTween.Kill("Scroll");
			DOTween.To(()=> scrollRect.content.anchoredPosition, x=> scrollRect.content.anchoredPosition = x, scrollPosition, 0.7f).SetId("Scroll");
			
			// Reaching the last index, for example 3 of 4 children, hides Continue and reveals
			// Cancel.
			if (m_currentFeature == scrollRect.content.childCount - 1) {
				continueButton.SetActive (false);
				cancelButton.SetActive (true);
			}
		}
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
