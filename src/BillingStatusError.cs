/// <summary>
/// Google Play billing helper error codes given with a failed purchase (-1005: the user backed out).
/// </summary>
public enum BillingStatusError
{
	CHANGED_KEY = -1005
}
