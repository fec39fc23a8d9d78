/// <summary>
/// A product of the config's payment list as one store sells it: InternalID is the config id,
/// storeId the store's sku. The price fields start from the config and are replaced by the
/// store's answer.
/// </summary>
public class StoreProduct
{
	public string title = string.Empty;
	public string description = string.Empty;
	public string price = string.Empty;
	public string formattedPrice = string.Empty;
	public string currencyCode = string.Empty;
	public string currencySymbol = string.Empty;
	public string storeId = string.Empty;
	public string InternalID = string.Empty;
	public string OfferID = string.Empty;
	public double priceAmount;
	public long priceAmountMicros;
	public int Months;
	public ProductPlatform platform;
	/// <summary>The product's entry in the config (Stripe reads its "stripePlans" here).</summary>
	public JSON Data;
	/// <summary>What the store answered for it (a StripePlan for Stripe).</summary>
	public object rawStoreData;
}
