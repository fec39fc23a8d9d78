using System.Globalization;

/// <summary>
/// Price texts.
/// </summary>
public static class PriceHelper
{
	/// <summary>The sign then the amount with two decimals: (4.99, "$") gives "$4.99".</summary>
	public static string FormatPrice(decimal price, string currencySign)
	{
		return (currencySign ?? string.Empty) + price.ToString("0.00", CultureInfo.InvariantCulture);
	}
}
