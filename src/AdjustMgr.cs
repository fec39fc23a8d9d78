using UnityEngine;

/// <summary>
/// Install attribution (Adjust). The attribution the SDK reports is kept in PlayerPrefs, where
/// RalrezoAPI reads it for sign-up and user updates.
/// </summary>
public class AdjustMgr : ILogicMgr
{
	public const string PLAYERPREF_KEY_TRACKER_TOKEN = "attributionTrackerToken";
	public const string PLAYERPREF_KEY_TRACKER_NAME = "attributionTrackerName";
	public const string PLAYERPREF_KEY_NETWORK = "attributionNetwork";
	public const string PLAYERPREF_KEY_ADGROUP = "attributionAdgroup";
	public const string PLAYERPREF_KEY_CREATIVE = "attributionCreative";
	public const string PLAYERPREF_KEY_CAMPAIGN = "attributionCampaign";

	public AdjustMgr()
	{
	}

	public static AdjustMgr GetInstance()
	{
		return AppMgr.GetInstance().GetAdjustMgr();
	}

	/// <summary>
	/// The SDK's attribution callback: stores each value (null as empty).
	/// </summary>
	public void SetAttribution(string trackerToken, string trackerName, string network, string adgroup, string creative, string campaign)
	{
		PlayerPrefs.SetString(PLAYERPREF_KEY_TRACKER_TOKEN, trackerToken ?? string.Empty);
		PlayerPrefs.SetString(PLAYERPREF_KEY_TRACKER_NAME, trackerName ?? string.Empty);
		PlayerPrefs.SetString(PLAYERPREF_KEY_NETWORK, network ?? string.Empty);
		PlayerPrefs.SetString(PLAYERPREF_KEY_ADGROUP, adgroup ?? string.Empty);
		PlayerPrefs.SetString(PLAYERPREF_KEY_CREATIVE, creative ?? string.Empty);
		PlayerPrefs.SetString(PLAYERPREF_KEY_CAMPAIGN, campaign ?? string.Empty);
		PlayerPrefs.Save();
	}

	#region REFERRAL (invitation attribution; written with the referral area)
	public const string PLAYERPREF_KEY_CLICKLABEL = "attributionClickLabel";
	/// <summary>The creative of an invitation link; its click label is Base64 of {type, user_id}.</summary>
	public const string ATTRIBUTION_CREATIVE_INVITATION = "invitation";
	public const string ATTRIBUTION_DATA_FIELD_TYPE = "type";
	public const string ATTRIBUTION_DATA_FIELD_USERID = "user_id";
	public const string ATTRIBUTION_DATA_TYPE_INVITATION = "invitation";

	/// <summary>Raised after a new attribution is stored (ReferralMgr reads the inviter from it).</summary>
	public event System.Action OnAttributionChange;

	/// <summary>
	/// The SDK's attribution callback with the link's click label: stores everything, then raises
	/// OnAttributionChange.
	/// </summary>
	public void SetAttribution(string trackerToken, string trackerName, string network, string adgroup, string creative, string campaign, string clickLabel)
	{
		SetAttribution(trackerToken, trackerName, network, adgroup, creative, campaign);
		PlayerPrefs.SetString(PLAYERPREF_KEY_CLICKLABEL, clickLabel ?? string.Empty);
		PlayerPrefs.Save();
		if (OnAttributionChange != null)
		{
			OnAttributionChange();
		}
	}
	#endregion
}
