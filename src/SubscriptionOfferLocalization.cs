/*
 * Fills a UI Text with copy for the discounted offer tied to the original product. Like the
 * paywall texts it registers with the controller on Start and unregisters on destroy, and is
 * refreshed through RefreshOfferLocalizationComponents. Two key prefixes are built, one from the
 * original product and one from its offer, and labelID picks which text and prices are shown.
 */
using UnityEngine;
using UnityEngine.UI;
using Belsadex.Bravetor.Analytics;

public class SubscriptionOfferLocalization : MonoBehaviour
{
	public string labelID;

	private Text m_textUI;
	private SubscriptionPayment m_payment;
	private StoreProduct product;
	private StoreProduct productOffer;
	private string m_localizationOfferID;
	private string m_localizationProductID;

	private void Awake()
	{
		m_textUI = GetComponent<Text>();
	}

	private void Start()
	{
		SubscriptionController.GetInstance().AddOfferLocalizationComponent(this);
		Localize();
	}

	private void OnDestroy()
	{
		SubscriptionController.GetInstance().RemoveOfferLocalizationComponent(this);
	}

	/// <summary>
	/// Reads the original product rather than the current one, so the old price stays that of the
	/// product the offer replaces even after SetOfferForBuy switches the purchase to the offer.
	/// </summary>
	public void Localize()
	{
		m_payment = SubscriptionController.GetInstance().payment;
		product = m_payment.GetOriginalProduct();
		productOffer = m_payment.GetOfferFromProduct(product);

		string productKey = product.InternalID;
		string offerKey = productOffer.InternalID;

		if (string.IsNullOrEmpty(productKey))
		{
			productKey = "default";
		}

		if (string.IsNullOrEmpty(offerKey))
		{
			offerKey = "default";
		}

		// Both prefixes share the product.X.offer. form; for example ids annual and annual_offer
		// give product.annual.offer. and product.annual_offer.offer.
		m_localizationProductID = string.Format("product.{0}.offer.", productKey);
		m_localizationOfferID = string.Format("product.{0}.offer.", offerKey);
		SetLocalization();
	}

	private void SetLocalization()
	{
		// Both texts are fetched for every label, though each case uses only one of them.
		string productKey = m_localizationProductID + labelID;
		string txtProduct = Localization.GetText(productKey);

		string offerKey = m_localizationOfferID + labelID;
		string txtOffer = Localization.GetText(offerKey);

		switch (labelID)
		{
			// Old price is the original product's per-month price; newPrice is the offer's
			// per-month price; terms2 shows the offer's full price.
			case "oldPrice":
				txtProduct = txtProduct.Replace("#PRICE#", m_payment.GetMonthPrice(product));
				txtProduct = txtProduct.Replace("#CURRENCY_SYMBOL#", product.currencySymbol);
				m_textUI.text = txtProduct;
				break;

			case "newPrice":
				txtOffer = txtOffer.Replace("#PRICE#", m_payment.GetMonthPrice(productOffer));
				txtOffer = txtOffer.Replace("#CURRENCY_SYMBOL#", productOffer.currencySymbol);
				m_textUI.text = txtOffer;
				break;

			case "terms2":
				txtOffer = txtOffer.Replace("#PRICE#", productOffer.priceAmount.ToString());
				txtOffer = txtOffer.Replace("#CURRENCY_SYMBOL#", productOffer.currencySymbol);
				m_textUI.text = txtOffer;
				break;

			// Any other label shows the original product's text without placeholders filled.
			default:
				{
					m_textUI.text = txtProduct;
				}
				break;
		}
	}
}
