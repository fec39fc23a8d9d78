/*
 * Handles the share step of the paywall: sharing a link with the user id, then leaving. Leaving
 * reports whether a share happened and finishes the subscription flow through the controller.
 */
using UnityEngine;
using UnityEngine.UI;
using Belsadex.Bravetor.Analytics;

public class SubscriptionShare : MonoBehaviour
{
	[ReadOnly]
	public SubscriptionController controller;
	public Text laterText;

	private bool m_shared = false;

	public void OnShare()
	{
		Events.Share.SendShareSent("other");

		string txt = Localization.GetText("subscription.sharelove.shareOtherLink");
		string link = ConfigJSONReader.getFeature("share").ToJSON("payment").ToString("shareOtherLink");
		// The message is the localized text, then the configured link, then the user's id appended
		// directly.
		string finalShare = txt + link + RalrezoManager.GetInstance().user.id;
		SocialShare.ShareOnOther(finalShare);
		// After a share the later button text changes to a continue label.
		laterText.text = Localization.GetText("subscription.sharelove.continue");
		m_shared = true;
	}

	public void OnShareLater()
	{
		if(m_shared)
		{
			Events.Share.SendShareExit("yes");
		}
		else
		{
			Events.Share.SendShareExit("no");
		}

		// Closes the paywall and raises OnFinishSuccessful.
		controller.CallOnFinishSubscription();
	}
}
