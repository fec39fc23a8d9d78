/// <summary>
/// The "rate us for a reward" feature; its settings come from the config's features.rateUsReward.
/// </summary>
public static class RateUsRewardController
{
	/// <summary>The feature's settings from the last config read; empty when there are none.</summary>
	public static JSON data = new JSON();

	public static void GetData(JSON json)
	{
		data = json ?? new JSON();
	}

	/// <summary>
	/// Opens the rate-us popup with its reward when the feature is enabled and the user holds no reward
	/// of its campaign yet; answers whether it opened.
	/// </summary>
	public static bool TryCreate()
	{
		if (!data.ToBoolean("enabled", false)) return false;
		string campaign = data.ToString("campaignId", string.Empty);
		User user = RalrezoManager.GetInstance().user;
		if (user == null || user.Subscribed) return false;
		if (user.Rewards != null && user.Rewards.Exists(r => r.PromotionId == campaign)) return false;
		RateUsController.Create("reward", true);
		return true;
	}
}
