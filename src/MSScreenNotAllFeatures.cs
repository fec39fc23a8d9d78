/*
 * A cancellation teaser that pages horizontally through feature panels, the children of the scroll
 * content. Show resets the pager to the first panel. Each Continue tweens to the next panel, and
 * reaching the last one swaps the Continue button for Cancel. Keep and Cancel both record a Result
 * before sending the teaser-result event. Keep then closes the flow, and Cancel hands off to
 * ProcessCancel.
 */
using DG.Tweening;
using Belsadex.Bravetor.Analytics;
using Belsadex.Bravetor.UI.ManageSubscription;
using UnityEngine;
using UnityEngine.UI;

public class MSScreenNotAllFeatures : MSScreen {

	public GameObject continueButton;
	public GameObject cancelButton;
	public ScrollRect scrollRect;

	/// <summary>
	/// Index of the panel currently scrolled to; Setup and Continue keep it in step with the scroll
	/// position.
	/// </summary>
	private int m_currentFeature;

	public override MSScreen.Name ScreenName {
		get {
			return MSScreen.Name.CancellationNotAllFeatures;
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
		// Resets button visibility, scroll position and index together, so a reopened screen
		// starts on panel 0 with only Continue showing.
		continueButton.SetActive (true);
		cancelButton.SetActive (false);
		scrollRect.horizontalNormalizedPosition = 0;
		m_currentFeature = 0;
	}

	private void Keep() {
		// The Result parameter must be set before the event is sent, or the event would carry
		// whatever value was there before.
		Events.SetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Result, "keep_subscription");
		Events.ManagementSubscription.SendCancellationTeaserResult ();
		Close ();
	}

	private void Continue() {
		// Does nothing once on the last panel. With only one child, the first press does nothing
		// and Cancel never appears. The content needs at least one child.
		if (m_currentFeature != scrollRect.content.childCount-1) {
			m_currentFeature++;
			// The offset from the content's origin to the target child, both taken in the scroll
			// rect's local space, is the anchored position that brings that child to the start.
			// For example, a child 600 units right of the origin gives a target of -600 on x.
			Vector2 scrollPosition = scrollRect.transform.InverseTransformPoint (scrollRect.content.position) - scrollRect.transform.InverseTransformPoint (scrollRect.content.GetChild(m_currentFeature).position);
			// A tween still running from a quick earlier press is killed first, so two tweens
			// never drive anchoredPosition at once.
			DOTween.Kill("Scroll");
			DOTween.To(()=> scrollRect.content.anchoredPosition, x=> scrollRect.content.anchoredPosition = x, scrollPosition, 0.7f).SetId("Scroll");

			// With three panels, the first press moves to index 1 and the second to index 2, the
			// last one, which hides Continue and shows Cancel.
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
