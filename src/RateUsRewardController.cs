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
}
