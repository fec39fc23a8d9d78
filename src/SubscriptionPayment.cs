/*
 * Decides which store product the paywall sells and supplies its prices. Setup gathers candidate
 * products from the ad group, an invitation, the default config entry, onboarding config and an
 * optional forced id, then picks the one to buy. Later calls switch between the original,
 * onboarding and offer products, and each switch updates analytics context, the user's currency
 * and the registered price texts. It also formats per-month prices for display.
 */
using UnityEngine;
using Belsadex.Bravetor.Analytics;

public class SubscriptionPayment : MonoBehaviour
{
	[ReadOnly]
	public SubscriptionController controller;

	public StoreProduct productDefaultAdGroup;
	public StoreProduct productInvitation;
	public StoreProduct productDefault;

	private StoreProduct m_productToBuy;
	private StoreProduct m_originalProduct;
	private StoreProduct m_onBoardingProduct;
	private StoreProduct m_forcedProduct;

	/// <summary>
	/// The order matters: SetInitialProductsToBuy reads the fields filled by the steps before it.
	/// </summary>
	public void Setup(string productId = null)
	{
		SetProductsAdgroup();
		SetProductsInvitation();
		SetDefaultProducts();
		SetOnBoardingProduct();
		SetForcedProduct(productId);
		SetInitialProductsToBuy();
	}

	public void RefreshProducts()
	{
		SetProductToBuy(m_productToBuy);
		controller.RefreshProductLocalizationComponents();
	}

	private void SetProductsAdgroup()
	{
		// Only users with an ad group code get an ad-group product; the id is read per platform
		// from that group's payment.defaultProduct entry.
		string adgrouCode = RalrezoManager.GetInstance().user.adGroupCode;

		if (!string.IsNullOrEmpty(adgrouCode))
		{
			JSON adgroupData = ConfigJSONReader.Adgroup.ToJSON(adgrouCode);
			JSON paymentData = adgroupData.ToJSON("payment");
			JSON defaultData = paymentData.ToJSON("defaultProduct");

			string productId = string.Empty;

			switch(Config.platform)
			{
				case Config.Platform.Google:
					productId = defaultData.ToString("google");
					break;

				case Config.Platform.Amazon:
					productId = defaultData.ToString("amazon");
					break;

				case Config.Platform.Galrotro:
					productId = defaultData.ToString("galrotro");
					break;

				case Config.Platform.IOs:
					productId = defaultData.ToString("apple");
					break;
			}

			// On a platform not listed the id stays empty.
			productDefaultAdGroup = RalrezoIAP.GetInstance().GetDefaultPlatformStoreProduct(productId);
		}
	}

	private void SetProductsInvitation()
	{
		if (ReferralMgr.GetInstance().IsUserFromInvitation())
		{
			string id = ConfigJSONReader.PaymentDefaultProductFromInvitation;
			productInvitation = RalrezoIAP.GetInstance().GetDefaultPlatformStoreProduct(id);
		}
	}

	private void SetDefaultProducts()
	{
		string id = ConfigJSONReader.PaymentDefaultProduct;
		productDefault = RalrezoIAP.GetInstance().GetDefaultPlatformStoreProduct(id);

		// A missing default product is reported to Crashlytics and the log outside the editor
		// only.
		if (productDefault == null && !Application.isEditor)
		{
			Fabric.Crashlytics.Crashlytics.RecordCustomException ("Subscription Error -> DefaultProduct",
				"Default product is null or can't be gotten",
				new System.Diagnostics.StackTrace ());
			
			DebugSystem.LogError ("Subscription Error -> DefaultProduct", "Default product is null or can't be gotten");
		}
	}

	private void SetOnBoardingProduct()
	{
		JSON onBoardingReference = ConfigJSONReader.getFeature("onBoarding");
		JSON product = onBoardingReference.ToJSON("postOnboardingProduct");
		string productId = string.Empty;

		switch(Config.platform)
		{
			case Config.Platform.Google:
				productId = product.ToString("google");
				break;

			case Config.Platform.Amazon:
				productId = product.ToString("amazon");
				break;

			case Config.Platform.Galrotro:
				productId = product.ToString("galrotro");
				break;

			case Config.Platform.IOs:
				productId = product.ToString("apple");
				break;
		}

		m_onBoardingProduct = RalrezoIAP.GetInstance().GetDefaultPlatformStoreProduct(productId);
	}

	/// <summary>
	/// A given id the store does not know leaves any forced product from an earlier Setup in place;
	/// a null or empty id clears it.
	/// </summary>
	private void SetForcedProduct(string productId)
	{
		if(!string.IsNullOrEmpty(productId))
		{
			StoreProduct product = RalrezoIAP.GetInstance().GetDefaultPlatformStoreProduct(productId);

			if(product != null)
			{
				m_forcedProduct = product;
			}
		}
		else
		{
			m_forcedProduct = null;
		}
	}

	/// <summary>
	/// Later checks override earlier ones, so precedence is forced, then ad group, then invitation,
	/// then default. Ad-group and invitation products also replace the onboarding product, but a
	/// forced one does not.
	/// </summary>
	private void SetInitialProductsToBuy()
	{
		m_productToBuy = productDefault;

		if (productInvitation != null)
		{
			m_productToBuy = productInvitation;
			m_onBoardingProduct = productInvitation;
		}

		if (productDefaultAdGroup != null)
		{
			m_productToBuy = productDefaultAdGroup;
			m_onBoardingProduct = productDefaultAdGroup;
		}

		if(m_forcedProduct != null)
		{
			m_productToBuy = m_forcedProduct;
		}

		// The chosen product becomes the original, which SetOriginalForBuy and the offer texts
		// return to.
		m_originalProduct = m_productToBuy;
	}

	/// <summary>
	/// Expects a non-null product, since its fields are read at once; setAsOriginal also moves the
	/// reference point for later resets.
	/// </summary>
	public void SetProductToBuy(StoreProduct product, bool setAsOriginal = false)
	{
		m_productToBuy = product;

		if(setAsOriginal)
		{
			m_originalProduct = m_productToBuy;
		}

		Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Product, product.storeId);
		Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Product_type, product.InternalID);
		Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Currency, product.currencyCode);
		Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Revenue, product.priceAmount.ToString());
		Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Platform, product.platform.ToString());

		RalrezoManager.GetInstance().user.currency = m_productToBuy.currencyCode;
		controller.RefreshProductLocalizationComponents();
	}

	/// <summary>
	/// Unknown ids are ignored and the current product stays.
	/// </summary>
	public void SetProductToBuy(string productId, bool setAsOriginal = false)
	{
		StoreProduct product = RalrezoIAP.GetInstance().GetDefaultPlatformStoreProduct(productId);

		if (product != null)
		{
			SetProductToBuy(product, setAsOriginal);
		}
	}

	public StoreProduct GetProductToBuy()
	{
		return m_productToBuy;
	}

	public StoreProduct GetOriginalProduct()
	{
		return m_originalProduct;
	}

	public void SetOriginalForBuy()
	{
		SetProductToBuy(m_originalProduct);
	}

	/// <summary>
	/// Falls back to the original product when no onboarding product was found.
	/// </summary>
	public void SetOnboardingProductToBuy()
	{
		if (m_onBoardingProduct != null)
		{
			SetProductToBuy(m_onBoardingProduct);
		}
		else
		{
			SetOriginalForBuy();
		}
	}

	/// <summary>
	/// Switches the purchase to the offer of the current product, then refreshes offer texts.
	/// </summary>
	public void SetOfferForBuy()
	{
		SetProductToBuy(controller.payment.GetOfferFromProduct(m_productToBuy));
		controller.RefreshOfferLocalizationComponents();
	}

	/// <summary>
	/// Returns null when the product is null or has no offer id; an offer id the store cannot
	/// resolve also returns null but is reported as an error.
	/// </summary>
	public StoreProduct GetOfferFromProduct(StoreProduct productInfo)
	{
		StoreProduct productOffer = null;

		if (productInfo == null||string.IsNullOrEmpty(productInfo.OfferID))
		{
			return productOffer;
		}

		productOffer = RalrezoIAP.GetInstance().GetDefaultPlatformStoreProduct(productInfo.OfferID);

		if (productOffer == null)
		{
			Fabric.Crashlytics.Crashlytics.RecordCustomException ("Subscription Error -> OfferProduct",
				"Offer product can't be gotten but it's defined in the product",
				new System.Diagnostics.StackTrace ());
						
			DebugSystem.LogError ("Subscription Error -> OfferProduct", "Offer product can't be gotten but it's defined in the product");
		}
        
		return productOffer;
	}

	/// <summary>
	/// Because it uses GetOfferFromProduct, a check on a product with an unresolved offer id also
	/// records an error.
	/// </summary>
	public bool HaveOffer()
	{
		StoreProduct offerProduct = GetOfferFromProduct(m_productToBuy);

		if (offerProduct == null)
		{
			return false;
		}

		return true;
	}

	public string GetMonthPrice(StoreProduct product)
	{
		// Full price spread over the product's month count.
		double monthPrice = product.priceAmount/product.Months;
		return FormatMonthPrice(monthPrice);
	}

	/// <summary>
	/// Pads and cuts the text to two decimals in the current culture, without rounding. Example:
	/// 4.5 becomes 4.500 and is cut to 4.50; 4.999 becomes 4.99900 and is cut to 4.99; 5 has no
	/// separator and stays 5.
	/// </summary>
	private string FormatMonthPrice(double price)
	{
		string pricetext = price.ToString();
		string decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

		if (pricetext.Contains(decimalSeparator))
		{
			pricetext = pricetext + "00";

			const int minLengthDecimals = 2;
			int numChars = pricetext.IndexOf(decimalSeparator) + minLengthDecimals + 1;
			numChars = Mathf.Min(numChars, pricetext.Length);
			pricetext = pricetext.Substring(0, numChars);
		}

		return pricetext;
	}
}
