/*
 * Offline test adapter that answers every request at once with fixed data and never contacts a
 * store or the receipt server.
 */
using static Belsadex.Bravetor.Analytics.Events;
using Prime31;
using UnityEngine;
using Logs = Belsadex.Bravetor.Analytics.Events.Logs;

public class IAPEditor : IAPBase {
    
    public override ProductPlatform ProductPlatform => ProductPlatform.Test;

    public override void Init() {
        canMakePayments = true;
    }

    /// <summary>
    /// Returns the config key of the platform being simulated, so the editor reads the same product
    /// set as that store. A platform not listed here falls back to the Apple key.
    /// </summary>
    public override string GetConfigKey() {
        switch(Config.platform) {
            case Config.Platform.IOs:
                return "IAPkeyApple";
            case Config.Platform.Google:
                return "IAPkeyGoogleSubscription";
            case Config.Platform.Amazon:
                return "IAPkeyAmazon";
            case Config.Platform.Galrotro:
                return "IAPkeyGalrotro";
        }
        return "IAPkeyApple";
    }

    /// <summary>
    /// The price comes from InternalID alone, and storeData is ignored; an ID not listed here costs
    /// 60.00. For "3_trial_7d" the result is priceAmount 29.99, storeId
    /// "bravetor.editor.3_trial_7d" and price "29.99". The ToString uses the current culture, so
    /// some locales show a comma.
    /// </summary>
    public override void PopulateProduct(ref StoreProduct storeProduct, object storeData) {
        switch (storeProduct.InternalID)
        {
            case "12_trial":
                storeProduct.priceAmount = 59.99d;
                break;
            case "12_trial_90":
                storeProduct.priceAmount = 89.99d;
                break;
            case "3_trial_7d":
                storeProduct.priceAmount = 29.99d;
                break;
            case "12_trial_75":
                storeProduct.priceAmount = 74.99d;
                break;
            case "12_trial_45":
                storeProduct.priceAmount = 44.99d;
                break;
            case "12_paid":
                storeProduct.priceAmount = 60.00d;
                break;
            case "12_paid_75":
                storeProduct.priceAmount = 75.00d;
                break;
            case "1_paid":
                storeProduct.priceAmount = 10.00d;
                break;
            case "1_trial":
                storeProduct.priceAmount = 9.99d;
                break;
            default:
                storeProduct.priceAmount = 60.00d;
                break;
        }

        storeProduct.storeId = $"bravetor.editor.{storeProduct.InternalID}";
        storeProduct.price = storeProduct.priceAmount.ToString();
        storeProduct.formattedPrice = storeProduct.priceAmount.ToString();
        storeProduct.currencyCode = "eur";
        storeProduct.currencySymbol = "€";
    }

    /// <summary>
    /// Marks the user subscribed and reports success immediately, without receipt validation. The
    /// product is null if the ID isn't registered for the Test platform.
    /// </summary>
    public override void Buy(string id) {
        var iapManager = RalrezoIAP.GetInstance();
        RalrezoManager.GetInstance().user.Subscribed = true;
        iapManager.DispatchOnBuy(RalrezoIAP.PurchaseStatus.Success, iapManager.GetStoreProduct(ProductPlatform, id));
    }

    /// <summary>
    /// No restore callback is dispatched.
    /// </summary>
    public override void RestorePurchases() {
    }

    /// <summary>
    /// Fills only the IDs registered for the Test platform, then reports success synchronously
    /// before returning.
    /// </summary>
    public override void RequestProducts(string[] productIds) {
        var iapManager = RalrezoIAP.GetInstance();
        
        for (int i = 0; i < productIds.Length; i++)
        {
            var productSku = productIds[i];
            if (iapManager.GetStoreProduct(ProductPlatform, productSku) != null)
            {
                var storeProduct = iapManager.GetStoreProduct(ProductPlatform, productSku);
                PopulateProduct(ref storeProduct, null);
            }
        }

        productsReceivedFromStore = true;
        iapManager.DispatchOnRequestProducts(true);
    }

    public override void SubscribeEvents() {
    }
}
