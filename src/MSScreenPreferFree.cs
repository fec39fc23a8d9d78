/*
 * A cancellation teaser for the prefer-free reason that pages through feature panels held as the
 * scroll content's children. Show resets to the first panel. Continue tweens one panel at a time
 * and swaps the Continue button for Cancel on the last. Keep and Cancel record a Result and send
 * the teaser-result event before closing or passing to ProcessCancel.
 */
using DG.Tweening;
using Belsadex.Bravetor.Analytics;
using Belsadex.Bravetor.UI.ManageSubscription;
using UnityEngine;
using UnityEngine.UI;

public class MSScreenPreferFree : MSScreen {

	public GameObject continueButton;
	public GameObject cancelButton;
	public ScrollRect scrollRect;

	/// <summary>
	/// Index of the panel currently in view; it must match the scroll position set by Setup and
	/// Continue.
	/// </summary>
	private int m_currentFeature;
	
	public override MSScreen.Name ScreenName {
		get {
			return MSScreen.Name.CancellationPreferFree;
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
		// Resetting buttons, scroll and index together means a reopened screen always begins on
		// panel 0 with Continue visible.
		continueButton.SetActive (true);
		cancelButton.SetActive (false);
		scrollRect.horizontalNormalizedPosition = 0;
		m_currentFeature = 0;
	}
	
	private void Keep() {
		// Result is set before sending so the event carries this choice, not a stale one.
		Events.SetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Result, "keep_subscription");
		Events.ManagementSubscription.SendCancellationTeaserResult ();
		Close ();
	}
	
	private void Continue() {
		// No-op on the last panel. The content needs at least one child. With a single child,
		// Continue stays and Cancel never appears.
		if (m_currentFeature != scrollRect.content.childCount-1) {
			m_currentFeature++;
			// Both positions are converted into the scroll rect's local space. Their difference is
			// the anchored position that puts the target child at the start, for example -500 on x
			// for a child 500 units right.
			Vector2 scrollPosition = scrollRect.transform.InverseTransformPoint (scrollRect.content.position) - scrollRect.transform.InverseTransformPoint (scrollRect.content.GetChild(m_currentFeature).position);
			// Kills any unfinished scroll tween so rapid presses don't leave two tweens fighting
			// over anchoredPosition.
			DOTween.Kill("Scroll");
			DOTween.To(()=> scrollRect.content.anchoredPosition, x=> scrollRect.content.anchoredPosition = x, scrollPosition, 0.7f).SetId("Scroll");
			
			// With two panels, one press lands on the last index and swaps Continue for Cancel.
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
