/*
 * Builds the Galrotro subscription offers from the "galrotro" config feature and drives their
 * purchase. Start reads the main product list and the product info table, then fills each option's
 * price, per-month total, trial badge and button text. Users who have already had a trial see each
 * entry's fallback product instead. BuyProduct picks the product to buy by option index, and Buy
 * sends its store id to the backend, optionally behind parental control. GalrotroResult opens the
 * returned URL in GalrotroWebView, whose outcome reaches OnGalrotroSubscription, which marks the
 * user subscribed and moves to the Thanks screen.
 */
using UnityEngine;
using UnityEngine.UI;
using Belsadex.Bravetor.Analytics;

public class GalrotroSubscriptionController : MonoBehaviour
{
	[ReadOnly]
	public SubscriptionController controller;

	public GalrotroSubscriptionComponents components;

	/// <summary>
	/// Set by BuyProduct. Buy and OnGalrotroSubscription read its id_store and price, so BuyProduct
	/// must run before Buy.
	/// </summary>
	JSON m_productToBuy;
	JSON[] m_defaultProducts;
	JSON m_productsAvailable;
	bool m_requestEnded;

	/// <summary>
	/// Returns the feature's enabledGoogle flag, or false when the galrotro feature has no
	/// serialized content.
	/// </summary>
	public static bool EnableGalrotroButton()
	{
		JSON galrotroData = ConfigJSONReader.getFeature("galrotro");
		if(galrotroData.serialized != null && !string.IsNullOrEmpty(galrotroData.serialized))
		{
			return galrotroData.ToBoolean("enabledGoogle", false);
		}

		return false;
	}

	void Start()
	{
		Setup();
		SetUI();
	}

	void Setup()
	{
		m_defaultProducts = ConfigJSONReader.getFeature("galrotro").ToArray<JSON>("main_products");
		m_productsAvailable = ConfigJSONReader.getFeature("galrotro").ToJSON("products_info");
	}

	void SetUI()
	{
		bool trialEnjoyed = RalrezoManager.GetInstance().user.TrialEnjoyed;
		// Option i also indexes every components array, so each array needs at least as many
		// entries as main_products.
		for(int i = 0; i < m_defaultProducts.Length; ++i)
		{
			JSON product = m_defaultProducts[i];

			JSON productData = m_productsAvailable.ToJSON(product.ToString("key", string.Empty));
			// Uses the entry's fallback product when the key has no product info or the user has
			// already had a trial.
			if(string.IsNullOrEmpty(productData.serialized) || trialEnjoyed)
			{
				productData = m_productsAvailable.ToJSON(product.ToString("fallback", string.Empty));
			}

			SetUIProductData(productData, i);
		}
	}

	void SetUIProductData(JSON productData, int option)
	{
		float price = productData.ToFloat("price", 0f);
		int months = productData.ToInt("subscription_months", 0);
		// Gives the per-month price, for example 59.99 over 12 months is about 5.00. With 0
		// months, float division gives Infinity, or NaN when the price is 0, and does not throw.
		float priceLifetime = price / months;

		string priceText = FormatPrice(price);
		// Puts the formatted per-month price in place of #PRICE# in the localized template.
		string priceLifetimeText = Localization.GetText("subscription.Galrotro.totaltime").Replace("#PRICE#", FormatPrice(priceLifetime));

		components.prices[option].text = priceText;
		components.time_totals[option].text = priceLifetimeText;
		components.trials[option].enabled = !RalrezoManager.GetInstance().user.TrialEnjoyed;

		string buttonTextKey = string.Empty;
		if(RalrezoManager.GetInstance().user.TrialEnjoyed)
		{
			buttonTextKey = "subscription.Galrotro.buy_normal";
		}
		else
		{
			buttonTextKey = "subscription.Galrotro.buy_trial";
		}

		components.buttonTexts[option].text = Localization.GetText(buttonTextKey);
	}

	string FormatPrice(float price)
	{
		// Always prints two decimals followed by the euro sign, so 5 becomes "5.00€". The decimal
		// separator follows the current culture.
		return price.ToString("0.00") + "€";
	}

	public void Buy()
	{
		Events.Galrotro.SendSubscriptionPurchaseClick(m_productToBuy.ToString ("id_store", string.Empty));

		// When parental control is required, the purchase only proceeds from the callback once the
		// check succeeds.
		if(controller.showParentalControl)
		{
			ParentalControl.Create((success, parameters) => {
				Events.Subscription.SendSubscriptionParentalControl(success.ToString());

				if(success)
				{
					// In the editor no store request is made. This path reports a failed
					// subscription, while the direct path below reports success.
					if(Application.isEditor)
					{
						OnGalrotroSubscription(false, string.Empty);
					}
					else
					{
						RalrezoAPI.getInstance().GalrotroBuy(m_productToBuy.ToString("id_store", string.Empty), GalrotroResult);
						// The wait screen stays up until GalrotroResult hides it.
						WaitScreen.Show();
					}
				}
			});
		}
		else
		{
			if(Application.isEditor)
			{
				OnGalrotroSubscription(true, string.Empty);
			}
			else
			{
				RalrezoAPI.getInstance().GalrotroBuy(m_productToBuy.ToString("id_store", string.Empty), GalrotroResult);
				WaitScreen.Show();
			}
		}
	}

	public void BuyProduct(int option)
	{
		m_productToBuy = m_productsAvailable.ToJSON(m_defaultProducts[option].ToString("key", string.Empty));
		Buy();
	}

	/// <summary>
	/// Handles the backend reply. On success it reads the "url" field from the JSON result and
	/// opens it in the web view, which calls OnGalrotroSubscription when it finishes.
	/// </summary>
	void GalrotroResult(bool success, string result, int[] errors)
	{
		WaitScreen.Hide();
		if(success)
		{
			JSON responseData = new JSON();
			responseData.serialized = result;
			string url = responseData.ToString("url", string.Empty);
			GalrotroWebView.GetInstance().Show(url, OnGalrotroSubscription);
		}
		else
		{
			DebugSystem.LogError("Galrotro", "The request to galrotro failed");
		}
	}

	/// <summary>
	/// On success, flags the user as subscribed through Galrotro, goes to Thanks and reports the
	/// purchase in EUR. On failure, it releases the input block that GalrotroWebView.Show set.
	/// </summary>
	void OnGalrotroSubscription(bool success, string status_response)
	{
		if(success)
		{
			RalrezoManager.GetInstance().user.Subscribed = true;
			RalrezoManager.GetInstance().user.FromGalrotro = true;

			controller.GoTo(SubscriptionScreen.Name.Thanks);

			Events.Galrotro.SendSubscriptionPurchaseOK(m_productToBuy.ToString ("id_store", string.Empty), m_productToBuy.ToFloat("price", 0f).ToString(),
													   "EUR");
		}
		else
		{
			AppController.SetInputBlocked(false);

			DebugSystem.LogError("Galrotro Purchase", "Buy was not successful: " + status_response);
		}
	}
}
