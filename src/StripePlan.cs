/// <summary>
/// One price of a Stripe product: the amount, its currency and the Stripe subscription plan id.
/// </summary>
public class StripePlan
{
	public double price;
	public string currencyCode;
	public string subscriptionId;
}
