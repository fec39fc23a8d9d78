using DG.Tweening;
using Belsadex.Bravetor.Analytics;
using Belsadex.Bravetor.UI.ManageSubscription;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cancellation teaser for the "save money" reason: feature carousel with Cancel shown only on the
/// last page.
/// </summary>
public class MSScreenSaveMoney : MSScreen {

	public GameObject continueButton;
	public GameObject cancelButton;
	public ScrollRect scrollRect;

	private int m_currentFeature;
	
	public override MSScreen.Name ScreenName {
		get {
			return MSScreen.Name.CancellationSaveMoney;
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
		continueButton.SetActive (true);
		cancelButton.SetActive (false);
		scrollRect.horizontalNormalizedPosition = 0;
		// Reset on every Show so page and index start together at 0.
		m_currentFeature = 0;
	}
	
	private void Keep() {
		Events.SetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Result, "keep_subscription");
		Events.ManagementSubscription.SendCancellationTeaserResult ();
		// Closes through the static ManageSubscriptionController rather than the screen's own
		// Close used by the sibling teasers.
		ManageSubscriptionController.Close ();
	}
	
	private void Continue() {
		// Nothing happens on the last page; content needs at least one child for the index to stay
		// in range.
		if (m_currentFeature != scrollRect.content.childCount-1) {
			m_currentFeature++;
			// Offset in viewport space that aligns the target child with the content origin, used
			// as anchoredPosition.
			Vector2 scrollPosition = scrollRect.transform.InverseTransformPoint (scrollRect.content.position) - scrollRect.transform.InverseTransformPoint (scrollRect.content.GetChild(m_currentFeature).position);
			// Drop any running scroll tween so repeated taps don't compete.
			DOTween.Kill("Scroll");
			DOTween.To(()=> scrollRect.content.anchoredPosition, x=> scrollRect.content.anchoredPosition = x, scrollPosition, 0.7f).SetId("Scroll");
			
			// Reveal Cancel once the last feature is on screen.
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
