/*
 * Adapts the Prime31 Google billing plugin to the shared store manager. Init starts the plugin
 * with the production key. RequestProducts queries inventory, and the success event both registers
 * owned purchases and fills registered StoreProduct entries. Buy starts a purchase; its success
 * event sends the purchase to CheckReceipt for backend validation, and failures are split into
 * cancelled and failed. SubscribeEvents has to run so these handlers are attached.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

public class IAPGooglePlay : IAPBase {
    
    public override ProductPlatform ProductPlatform => ProductPlatform.Google;
    
    public override void Init() {
        Config.StandaloneData.GoogleIAPData googleData = Config.StandaloneData.GetStandaloneData().androidData;
        GoogleIAB.init(googleData.googleProductionKey);
        // Signature checking on the device is turned off, and purchases are validated by the
        // backend in CheckReceipt.
        GoogleIAB.setAutoVerifySignatures(false);
    }

    public override string GetConfigKey() => "IAPkeyGoogleSubscription";

    public override void PopulateProduct(ref StoreProduct storeProduct, object storeData) {
        GoogleSkuInfo skuInfo = (GoogleSkuInfo) storeData;
        storeProduct.title = skuInfo.title;
        storeProduct.description = skuInfo.description;
        storeProduct.price = skuInfo.price;
        storeProduct.priceAmountMicros = skuInfo.priceAmountMicros;
        // The price amount is derived from the micro units, not parsed from the formatted price
        // text.
        storeProduct.priceAmount = RalrezoIAP.GetPrice(storeProduct.priceAmountMicros);
        storeProduct.currencyCode = skuInfo.priceCurrencyCode;
        storeProduct.formattedPrice = skuInfo.price;
        storeProduct.currencySymbol = RalrezoIAP.GetCurrencySign(skuInfo.priceCurrencyCode);
    }

    /// <summary>
    /// The result comes back through purchaseSucceededEvent or purchaseFailedEvent.
    /// </summary>
    public override void Buy(string productId) {
        GoogleIAB.purchaseProduct(productId);
    }

    public override void RestorePurchases() 
    {
        // No store call is made here. Owned purchases are registered by
        // queryInventorySucceededEvent after RequestProducts.
        RalrezoIAP.GetInstance().DispatchOnRestore(true);
    }

    public override void RequestProducts(string[] productIds) 
    {
        // Stays false until queryInventorySucceededEvent fills the products; the failure event
        // leaves it false.
        productsReceivedFromStore = false;
        GoogleIAB.queryInventory(productIds);
    }

    public override void SubscribeEvents() 
    {
        var manager = RalrezoIAP.GetInstance();
        // The billing support events only toggle canMakePayments.
        GoogleIABManager.billingSupportedEvent += () => 
        {
            canMakePayments = true;
        };

        GoogleIABManager.billingNotSupportedEvent += (error) => 
        {
            canMakePayments = false;
        };

        // Handles both parts of a queryInventory result. Every owned purchase is registered with
        // the manager, and one whose product id is in IAPProductsToCheck sets the
        // PLAYERPREFS_KEY_OLD_PURCHASE flag, hides the wait screen and refreshes the home UI. Then
        // each returned SKU the manager already knows is populated, and the flag and the success
        // dispatch come last.
        GoogleIABManager.queryInventorySucceededEvent += (purchases, skus) => 
        {
            
            List<string> IAPProductsToCheck = new List<string>(Config.StandaloneData.standalone.IAPProductsToCheck);

            for (int i = 0; i < purchases.Count; i++)
            {
                manager.AddPurchase(purchases[i].productId);
                if (IAPProductsToCheck.Contains(purchases[i].productId))
                {
                    PlayerPrefs.SetInt(RalrezoIAP.PLAYERPREFS_KEY_OLD_PURCHASE, 1);
                    WaitScreen.Hide(false);
                    UIMgr.GetInstance().GetController<IHome>().RefreshUI();
                }
            }

            for (int i = 0; i < skus.Count; i++)
            {
                var productSku = skus[i].productId;
                if (manager.GetStoreProduct(ProductPlatform, productSku) != null)
                {
                    var storeProduct = manager.GetStoreProduct(ProductPlatform, productSku);
                    PopulateProduct(ref storeProduct, skus[i]);
                }
            }
            
            productsReceivedFromStore = true;
            manager.DispatchOnRequestProducts(true);
        };

        GoogleIABManager.queryInventoryFailedEvent += (error) => 
        {
            DebugSystem.LogError("Item_Refresh_Fail", "Error refreshing values because of => " + error);
            manager.DispatchOnRequestProducts(false);
        };

        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += (purchaseData, signature) => 
        {
        };

        GoogleIABManager.purchaseSucceededEvent += (purchase) => 
        {
            CheckReceipt(purchase);
        };

        // The user-cancel code and CHANGED_KEY are both reported as Cancelled; every other
        // response code is dispatched as Fail.
        GoogleIABManager.purchaseFailedEvent += (error, response) => 
        {
            //https://developer.android.com/reference/com/android/billingclient/api/BillingClient.BillingResponseCode
            //-1005 CHANGED_KEY -> -5005 USER_CANCELLED (Documentation didn't update)
            if (response == (int) BillingStatus.USER_CANCELED 
                || response == (int) BillingStatusError.CHANGED_KEY)
            {
                Belsadex.Bravetor.Analytics.Events.Logs.SendLogInfo("Purchase_Cancelled", "User cancelled the purchase => " + error);
                manager.DispatchOnBuy(RalrezoIAP.PurchaseStatus.Cancelled, null);
            }
            else
            {
                DebugSystem.LogError("Purchase_Fail", "Error purchasing the product => " + error);
                manager.DispatchOnBuy(RalrezoIAP.PurchaseStatus.Fail, null);
            }
        };
    }

    /// <summary>
    /// Marks the user subscribed first, then fails before any request if the product id is unknown.
    /// Otherwise the receipt sent to the backend carries the purchase token and order id.
    /// </summary>
    private void CheckReceipt(GooglePurchase purchase)
    {
        var iapManager = RalrezoIAP.GetInstance();
        var manager = RalrezoManager.GetInstance();
        var api = RalrezoAPI.getInstance();
        manager.user.Subscribed = true;

        var product = iapManager.GetStoreProduct(ProductPlatform, purchase.productId);
        if (product == null)
        {
            DebugSystem.LogError("Send_Receipt", "Error while sending receipt is null =>" + purchase.productId);
            iapManager.DispatchOnBuy(RalrezoIAP.PurchaseStatus.Fail, null);
            return;
        }
        manager.user.currency = product.currencyCode;
        
        var receiptJSON = api.createReceipt(product.Months, purchase.purchaseToken, purchase.orderId, purchase.productId, product.priceAmount, "google");

        api.sendReceipt(receiptJSON, (result, txt, errorCodes) =>
        {
            if (result == false)
            {
                // Codes that include 601, or no codes at all, keep the subscription and queue the
                // serialized receipt in pendingReceipts, which is persisted with SaveFile. Other
                // codes revoke the subscription. Fail is dispatched either way.
                var isReceiptValidated = Array.Exists(errorCodes, element => element == 601);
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
                iapManager.DispatchOnBuy(RalrezoIAP.PurchaseStatus.Fail, null);
                return;
            }

            // Only the backend response decides success here; no further call is made to the
            // plugin.
            iapManager.DispatchOnBuy(RalrezoIAP.PurchaseStatus.Success, iapManager.GetStoreProduct(ProductPlatform, purchase.productId));
        });
    }
}
