/*
 * Holds the referral configuration and promotions parsed from JSON, and tracks whether this
 * install came from an invitation. ParseReferral stores the enabled buttons, URLs, texts, display
 * frequency and default campaign. ParsePromotions groups PromotionDef entries by campaign. Lookups
 * choose a campaign with GetCampaignId, filter it to referral promotions, and match those against
 * the user's rewards to find the current rewarded one. Invitation and display state persist in
 * PlayerPrefs, and the inviter id is read from attribution data whenever AdjustMgr reports an
 * attribution change.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ReferralMgr : ILogicMgr
{
	public enum Duration { Year, Month, Week, Day };

	const string PLAYERPREF_KEY_INVITED_BY_USERID = "INVITED_BY_USERID";
	const string PLAYERPREF_KEY_INVITATION_REDEEMED = "INVITATION_REDEEMED";
	const string PLAYERPREF_KEY_REFERRAL_TIMES = "REFERRAL_TIMES";
	const string INCENTIVE_LAST_POSITION = "INCENTIVE_LAST_POSITION";

	/// <summary>
	/// Keyed by campaign id. It stays null until ParsePromotions runs, so GetPromotions and
	/// everything built on it need that call first.
	/// </summary>
	Dictionary<string, List<PromotionDef>> m_promotions;
	/// <summary>
	/// Filled on the first GetReferralPromotions call and returned unchanged afterwards.
	/// </summary>
	List<PromotionDef> m_currentReferralPromotions;
	string m_invitationUserId = null;
	bool m_invitationRedeemed = false;

	List<string> buttonsEnabled = new List<string>();
	Dictionary<string, object> urls;
	Dictionary<string, object> texts;
	int timesToShow;
	string defaultCampaign;

	public ReferralMgr()
	{

	}

	public static ReferralMgr GetInstance()
	{
		return AppMgr.GetInstance().GetReferralMgr();
	}

	public override void Start()
	{
		m_invitationRedeemed = PlayerPrefs.GetInt(PLAYERPREF_KEY_INVITATION_REDEEMED, 0) == 1;
		m_invitationUserId = PlayerPrefs.GetString(PLAYERPREF_KEY_INVITED_BY_USERID, string.Empty);

		AdjustMgr.GetInstance().OnAttributionChange += OnAttributionChange;
	}

	public void ParseReferral(JSON js)
	{
		buttonsEnabled = new List<string>();
		buttonsEnabled.AddRange(js.ToArray<string>("buttons"));
		urls = js.ToJSON("urls").fields;
		texts = js.ToJSON("texts").fields;
		timesToShow = js.ToInt("timesToShow",0);
		// A missing value (default 0) or a negative one becomes 5. ShouldShow divides by
		// timesToShow, so it must stay at least 1.
		if(timesToShow < 1) {
			timesToShow = 5;
		}
		defaultCampaign = js.ToString("campaignId",string.Empty);
		if(string.IsNullOrEmpty(defaultCampaign)) {
			defaultCampaign = "1";
		}
	}

	public void ParsePromotions(JSON[] js)
	{
		m_promotions = new Dictionary<string, List<PromotionDef>>();

		for (int i = 0; i < js.Length; i++)
		{
			PromotionDef promo = new PromotionDef(js[i]);
			// Promotions that share a campaign keep their JSON order inside one list, and the
			// position methods rely on that order.
			if (!m_promotions.ContainsKey(promo.campaign))
				m_promotions.Add(promo.campaign, new List<PromotionDef>());
			m_promotions[promo.campaign].Add(promo);
		}
	}

	public string GetCampaignId()
	{
		string campaignId = defaultCampaign;

		User user = RalrezoManager.GetInstance().user;
		// The user's own campaign replaces the default only once the user has at least one reward.
		if(user.Rewards.Count > 0 && !string.IsNullOrEmpty(user.PromotionCampaign)) {
			campaignId = user.PromotionCampaign;
		}

		return campaignId;
	}

	public List<PromotionDef> GetPromotions()
	{
		List<PromotionDef> promotions;
		string campaignId = GetCampaignId();
		m_promotions.TryGetValue(campaignId, out promotions);

		// An unknown campaign gives an empty list instead of null, so callers can call Count and
		// Find directly.
		if(promotions == null) {
			promotions = new List<PromotionDef>();
		}

		return promotions;
	}

	public List<PromotionDef> GetPromotionsByCondition(PromotionDef.ConditionType conditionType)
	{
		List<PromotionDef> promotions = GetPromotions();
		// FindAll builds a new list, so the lists stored in m_promotions are not modified.
		promotions = promotions.FindAll(obj => obj.conditionType == conditionType);
		return promotions;
	}

	public List<PromotionDef> GetReferralPromotions() {
		if(m_currentReferralPromotions == null) {
			m_currentReferralPromotions = GetPromotionsByCondition(PromotionDef.ConditionType.referral);
		}

		return m_currentReferralPromotions;
	}

	public bool HasData()
	{
		return GetReferralPromotions().Count != 0;
	}

	public int PositionOfPromotion( string id )
	{
		// Returns -1 when no referral promotion has this id.
		return GetReferralPromotions().FindIndex( promotion => promotion.id == id );
	}

	public PromotionDef CurrentPromotionRewarded()
	{
		PromotionDef promotion = null;
		RewardDef currentReward = CurrentReward();
		if(currentReward != null) {
			promotion = GetReferralPromotions().Find(item => item.id == currentReward.PromotionId);
		}

		return promotion;
	}
 
	public RewardDef CurrentReward()
	{
		User user = RalrezoManager.GetInstance().user;
		RewardDef reward = null;
		if(user.Rewards.Count > 0) {
			// FindLast picks the latest reward whose promotion exists in the current campaign and
			// is a referral. Rewards from other promotions are skipped, and null is returned if
			// none match.
			reward = user.Rewards.FindLast(rewardDef =>
			{
				PromotionDef promotion = GetPromotionById(rewardDef.PromotionId);
				return promotion != null && promotion.conditionType == PromotionDef.ConditionType.referral;
			});
		}
		return reward;
	}

	public PromotionDef GetPromotionById(string id)
	{
		return GetPromotions().Find(item => item.id == id);
	}

	public int TotalRewards()
	{
		return GetReferralPromotions().Count;
	}

	public Duration ParseDuration(string duration)
	{
		// Case-insensitive, so "month" gives Month. Enum.Parse throws for a name that is not in
		// Duration.
		return (Duration)Enum.Parse(typeof(Duration), duration, true);
	}

	public PromotionDef PromotionInPosition(int i)
	{
		// Only the upper bound is checked, so i is expected to be zero or more.
		return (i < GetReferralPromotions().Count)? GetReferralPromotions()[i] : null;
	}

	public bool ButtonEnabled(string type)
	{
		return buttonsEnabled.Contains(type);
	}

	public string GetInvitedByUserId()
	{ 
		return m_invitationUserId;
	}

	public bool IsUserFromInvitation()
	{
		return !string.IsNullOrEmpty(m_invitationUserId);
	}

	public string GetText(string key)
	{
		if (texts.ContainsKey(key))
		{
			// The stored value is a localization key, and it is translated here. Unknown keys
			// return an empty string.
			return Localization.GetText(texts[key].ToString());
		}

		return string.Empty;
	}

	public void RedeemInvitation()
	{
		m_invitationRedeemed = true;
		PlayerPrefs.SetInt(PLAYERPREF_KEY_INVITATION_REDEEMED,m_invitationRedeemed ? 1 : 0);
	}

	public bool IsInvitationRedeemed()
	{
		return m_invitationRedeemed;
	}

	public bool ShouldShow()
	{
		int times = PlayerPrefs.GetInt(PLAYERPREF_KEY_REFERRAL_TIMES,0);
		// Example with timesToShow 5: stored counts 0 to 3 return false and advance. Count 4
		// returns true and wraps to 0, so every fifth call shows.
		bool show = times >= timesToShow-1;
		times = (times + 1) % timesToShow;
		PlayerPrefs.SetInt(PLAYERPREF_KEY_REFERRAL_TIMES,times);
		return show;
	}

	void OnAttributionChange()
	{
		if( string.IsNullOrEmpty(m_invitationUserId)) { //solo 1 intento de parsear id
			// Once an id is stored, either here or restored in Start, later attribution changes
			// leave it untouched.
			ParseInvitedByUserId();
		}
	}

	void ParseInvitedByUserId()
	{
		string creative = PlayerPrefs.GetString(AdjustMgr.PLAYERPREF_KEY_CREATIVE,string.Empty);
		string clickLabel = PlayerPrefs.GetString(AdjustMgr.PLAYERPREF_KEY_CLICKLABEL,string.Empty);

		if(creative == AdjustMgr.ATTRIBUTION_CREATIVE_INVITATION && !string.IsNullOrEmpty(clickLabel)) {

			// The click label holds base64-encoded UTF-8 JSON. FromBase64String throws
			// FormatException if it is not valid base64.
			byte[] b64 = System.Convert.FromBase64String(clickLabel);
			string jsonData = System.Text.Encoding.UTF8.GetString(b64);
			JSON json = new JSON();
			json.serialized = jsonData;
			string dataType = json.ToString(AdjustMgr.ATTRIBUTION_DATA_FIELD_TYPE,string.Empty);
			string dataUserId =  json.ToString(AdjustMgr.ATTRIBUTION_DATA_FIELD_USERID,string.Empty);

			// Only invitation-type payloads set the inviter. It is written to PlayerPrefs so that
			// Start restores it on the next launch.
			if(dataType == AdjustMgr.ATTRIBUTION_DATA_TYPE_INVITATION) {
				m_invitationUserId = dataUserId;
				PlayerPrefs.SetString(PLAYERPREF_KEY_INVITED_BY_USERID,dataUserId);
			}
		}
	}

	public string GetUrl(string key)
	{
		// The dictionary indexer throws KeyNotFoundException for a key that ParseReferral did not
		// load.
		return urls[key].ToString();
	}

	public bool NeedsAnimation()
	{
		string position;
		PromotionDef promotion = CurrentPromotionRewarded();
		bool hasPlayerPref = ReadPlayerPref(out position);
		// Animation is needed when a rewarded referral promotion exists and its id differs from
		// the last one saved with SavePlayerPref. For example, saved "p1" and current "p2" gives
		// true. With nothing saved, any rewarded promotion gives true.
		if (hasPlayerPref && promotion != null)
		{
			return position != promotion.id;
		}
		else
		{
			return promotion != null;
		}
	}

	public void SavePlayerPref(string value)
	{
		PlayerPrefs.SetString(INCENTIVE_LAST_POSITION, value);
	}

	public bool ReadPlayerPref(out string value)
	{
		// HasKey tells a value that was never saved apart from a saved empty string.
		if (PlayerPrefs.HasKey(INCENTIVE_LAST_POSITION))
		{
			value = PlayerPrefs.GetString(INCENTIVE_LAST_POSITION);
			return true;
		}
		else
		{
			value = string.Empty;
			return false;
		}
	}
}
