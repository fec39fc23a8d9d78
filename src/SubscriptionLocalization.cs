/*
 * Fills a UI Text with paywall copy for the product currently chosen to buy. Each component
 * registers with the controller on Start and unregisters on destroy, so the controller can call
 * Localize again whenever the product changes. The localization key is built from the product id
 * and the component's labelID, and price placeholders are filled for price and terms labels.
 */
using UnityEngine;
using UnityEngine.UI;
using Belsadex.Bravetor.Analytics;

public class SubscriptionLocalization : MonoBehaviour
{
	/// <summary>
	/// Last part of the localization key, such as price or terms2, which also decides which
	/// placeholders are filled.
	/// </summary>
	public string labelID;

	private Text m_textUI;
	private SubscriptionPayment m_payment;
	private StoreProduct m_product;
	private string m_localizationID;

	private void Awake()
	{
		m_textUI = GetComponent<Text>();
	}

	private void Start()
	{
		SubscriptionController.GetInstance().AddProductLocalizationComponent(this);
		Localize();
	}

	private void OnDestroy()
	{
		SubscriptionController.GetInstance().RemoveProductLocalizationComponent(this);
	}

	/// <summary>
	/// Example: product id annual and labelID price give key product.annual.paywall.price; an empty
	/// id uses default instead.
	/// </summary>
	public void Localize()
	{
		m_payment = SubscriptionController.GetInstance().payment;
		m_product = m_payment.GetProductToBuy();
		string productKey = m_product.InternalID;

		if(string.IsNullOrEmpty(productKey))
		{
			productKey = "default";
		}

		m_localizationID = string.Format("product.{0}.paywall.", productKey);
		SetText();
	}

	private void SetText()
	{
		string key = m_localizationID + labelID;
		string txt = Localization.GetText(key);
		string monthPrice = m_payment.GetMonthPrice(m_product);
		string productPrice = m_product.priceAmount.ToString();
		string currencySymbol = m_product.currencySymbol;
		string platformPostFix = null;

		// Any platform not listed leaves the suffix null, which produces a key that ends in a dot.
		switch (Config.platform)
		{
			case Config.Platform.IOs:
				platformPostFix = "apple";
				break;

			case Config.Platform.Google:
				platformPostFix = "google";
				break;

			case Config.Platform.Amazon:
				platformPostFix = "amazon";
				break;

			case Config.Platform.Galrotro:
				platformPostFix = "galrotro";
				break;
		}

		// For terms2 a platform-specific text, for example
		// product.annual.paywall.termsText.google, is used when it exists; otherwise the generic
		// terms2 text stays.
		if (labelID == "terms2")
        {
            string termsKey = string.Format("{0}{1}.{2}", m_localizationID, "termsText", platformPostFix);

			if (Localization.HasText(termsKey))
			{
				txt = Localization.GetText(termsKey);
			}
        }

		switch (labelID)
		{
			// The price label shows the per-month price, while terms2 below shows the full product
			// price.
			case "price":
				{
					txt = txt.Replace("#PRICE#", monthPrice);
					txt = txt.Replace("#CURRENCY_SYMBOL#", currencySymbol);
				}
				break;

			case "terms2":
				{
					txt = txt.Replace("#PRICE#", productPrice);
					txt = txt.Replace("#CURRENCY_SYMBOL#", currencySymbol);
				}
				break;
		}

		m_textUI.text = txt;
	}
}
