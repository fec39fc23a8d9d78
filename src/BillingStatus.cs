/// <summary>
/// Google Play billing response codes given with a failed purchase.
/// </summary>
public enum BillingStatus
{
	USER_CANCELED = 1
}
