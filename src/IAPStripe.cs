/*
 * Runs Stripe card payments through the shared store manager. Init reads the public key from the
 * stripe feature config and starts the SDK. RequestProducts builds prices from each registered
 * product's own stripePlans data, with no store query. Buy saves the product and asks the SDK for
 * a card token; the OnTokenCreated handler passes that token to CheckReceipt, which sends it with
 * the plan's subscription id to the backend. The product chosen in Buy reaches CheckReceipt
 * through m_currentProduct.
 */
using static Belsadex.Bravetor.Analytics.Events;
using UnityEngine;

public class IAPStripe : IAPBase
{
    private const string FEATURE_STRIPE = "stripe";
    private const string FEATURE_PUBLIC_KEY = "publicKey";
    private const string JSON_STRIPE_PLANS = "stripePlans";
    private const string JSON_STRIPE_ERROR = "stripe_error";
    private const string JSON_STRIPE_ERROR_CODE = "code";

    private StoreProduct m_currentProduct;
    private string m_currentProductID;
    private string m_stripePublicKey;
    
    public override ProductPlatform ProductPlatform => ProductPlatform.Stripe;

    public override void Init()
    {
        canMakePayments = true;
        // Must run before StripeSDK.Init, which uses the key it sets. If the stripe feature is
        // missing, the key stays null.
        ParsePublicKey();
        
        StripeSDK.Init(m_stripePublicKey);
    }

    public override string GetConfigKey()
    {
        return "IAPkeyStripe";
    }

    public override void PopulateProduct(ref StoreProduct productInfo, object storeData)
    {
        var storeProduct = (StripeProduct)storeData;
        // The plan is picked by the default platform currency, so one product can carry plans for
        // several currencies. A plan price of 10 gives priceAmount 10 and 10,000,000 micros.
        var stripePlan = storeProduct.GetPlan(RalrezoIAP.GetInstance().GetDefaultPlatformCurrency());
        
        productInfo.title = string.Empty;
        productInfo.description = string.Empty;
        productInfo.price = stripePlan.price.ToString();
        productInfo.priceAmount = stripePlan.price;
        productInfo.priceAmountMicros = (long)(productInfo.priceAmount * 1000000L);
        productInfo.currencyCode = stripePlan.currencyCode;
        productInfo.formattedPrice = stripePlan.price.ToString();
        productInfo.currencySymbol = RalrezoIAP.GetCurrencySign(stripePlan.currencyCode);
        // Kept so CheckReceipt can read the plan's subscription id.
        productInfo.rawStoreData = stripePlan;
    }

    /// <summary>
    /// The product is captured here because the token arrives later through OnTokenCreated.
    /// </summary>
    public override void Buy(string id)
    {
        m_currentProduct = RalrezoIAP.GetInstance().GetStoreProduct(ProductPlatform.Stripe, id);
        m_currentProductID = id;
        StripeSDK.CreateToken();
    }

    public override void RestorePurchases()
    {
    }

    /// <summary>
    /// Populates each registered product from its stripePlans JSON array and reports success
    /// synchronously. IDs not registered for Stripe are skipped.
    /// </summary>
    public override void RequestProducts(string[] productIds)
    {
        productsReceivedFromStore = false;
        
        RalrezoIAP iapManager = RalrezoIAP.GetInstance();  
        for (int i = 0; i < productIds.Length; i++)
        {
            string productSku = productIds[i];
            StoreProduct productStore = iapManager.GetStoreProduct(ProductPlatform.Stripe, productSku);
            if (productStore != null)
            {
                var stripePlans = productStore.Data.ToArray<JSON>(JSON_STRIPE_PLANS);
                var storeData = new StripeProduct(stripePlans);
                PopulateProduct(ref productStore, storeData);
            }
        }
        
        productsReceivedFromStore = true;
        iapManager.DispatchOnRequestProducts(true);
    }

    public override void SubscribeEvents() 
    {
        var iapManager = RalrezoIAP.GetInstance();
        // A token error is reported as Fail, with a StripeError carrying the SDK's code,
        // description and card error code.
        StripeSDK.OnTokenCreated += (token, error) =>
        {
            if (error == null)
            {
                CheckReceipt(token);
            }
            else
            {
                DebugSystem.LogError("Purchase_Fail", string.Format("Error purchasing the product {0} => {1} - {2} ", m_currentProductID, error.code, error.description));
                var err = new StripeError(error.code, error.description, error.cardErrorCode);
                iapManager.DispatchOnBuy(RalrezoIAP.PurchaseStatus.Fail, null, err);
            }
        };
    }
    
    /// <summary>
    /// Validates the Stripe token with the backend for the product saved by Buy. The user is marked
    /// subscribed first. A missing product, or a product whose rawStoreData holds no plan, fails
    /// before any request.
    /// </summary>
    private void CheckReceipt(string token)
    {
        var iapManager = RalrezoIAP.GetInstance();
        var manager = RalrezoManager.GetInstance();
        var api = RalrezoAPI.getInstance();
        manager.user.Subscribed = true;

        var product = m_currentProduct;
        if (product == null)
        {
            DebugSystem.LogError("Send_Receipt", "Error while sending receipt, product is null =>" + m_currentProductID);
            iapManager.DispatchOnBuy(RalrezoIAP.PurchaseStatus.Fail, null);
            return;
        }

        var stripePlan = (StripePlan)product.rawStoreData;
        if (stripePlan == null)
        {
            DebugSystem.LogError("Send_Receipt", "Error while sending receipt, stripe plan is not defined =>" + m_currentProductID);
            iapManager.DispatchOnBuy(RalrezoIAP.PurchaseStatus.Fail, null);
            return;
        }

        var receiptJSON = api.createReceiptForStripe(token, product.storeId, stripePlan.subscriptionId);
        api.sendReceipt(receiptJSON, (result, txt, errorCodes) =>
        {
            if (result == false)
            {
                // Codes that include 601, or no codes at all, keep the subscription and queue the
                // serialized receipt for a later send; other codes revoke it.
                var isReceiptValidated = System.Array.Exists(errorCodes, element => element ==  601);
                if (isReceiptValidated || errorCodes.Length == 0)
                {
                    iapManager.pendingReceipts.Add(receiptJSON.serialized);
                    iapManager.SaveFile();
                    DebugSystem.LogError("Send_Receipt", "Error while checking receipt => " + txt);
                }
                else
                {
                    RalrezoManager.GetInstance().user.Subscribed = false;
                }

                StripeError err = null;
                // A card error code found in the response body is passed along with the Fail
                // dispatch; otherwise err stays null.
                string errorCode = GetStripeCardErrorCodeFromResponse(txt);
                if (!string.IsNullOrEmpty(errorCode))
                {
                    err = new StripeError(StripeSDK.STPCardError, string.Empty, errorCode);
                }
                
                iapManager.DispatchOnBuy(RalrezoIAP.PurchaseStatus.Fail, null, err);
                return;
            }

            // m_currentProduct is read when the response arrives.
            iapManager.DispatchOnBuy(RalrezoIAP.PurchaseStatus.Success, m_currentProduct);
        });
    }

    /// <summary>
    /// Reads stripe_error.code from the response JSON. An empty or null result means the failure
    /// carried no card error code.
    /// </summary>
    private string GetStripeCardErrorCodeFromResponse(string response)
    {
        var json = new JSON {serialized = response}.ToJSON(JSON_STRIPE_ERROR);
        return json.ToString(JSON_STRIPE_ERROR_CODE);
    }

    private void ParsePublicKey()
    {
        var feature = ConfigJSONReader.getFeature(FEATURE_STRIPE);
        if (feature != null)
        {
            m_stripePublicKey = feature.ToString(FEATURE_PUBLIC_KEY);    
        }
    }
}
