/*
 * Connects the Amazon in-app purchasing SDK to the shared store manager. Init requests user data,
 * and its listener records the marketplace and whether payments are possible. RequestProducts asks
 * for SKU data, and its listener fills registered StoreProduct entries through PopulateProduct.
 * Buy remembers the SKU and starts a purchase; a successful response goes to CheckReceipt for
 * backend validation, and fulfillment is reported to Amazon after that. SubscribeEvents must be
 * called so these listeners are attached, or no response reaches the manager.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

using com.amazon.device.iap.cpt;
using System.Text.RegularExpressions;

public class IAPAmazon : IAPBase {

    public override ProductPlatform ProductPlatform => ProductPlatform.Amazon;

    /// <summary>
    /// Set in Init, and every other member calls through it, so Init has to run first.
    /// </summary>
    private IAmazonIapV2 iapService; 
    /// <summary>
    /// Set only by a successful GetUserData response. PopulateProduct uses it to look up the
    /// currency code, so it stays unset until that response arrives.
    /// </summary>
    private string marketplace;
    /// <summary>
    /// SKU of the latest Buy call. The purchase listener validates this SKU rather than the one on
    /// the receipt.
    /// </summary>
    private string currentSkuBuying;
    
    /// <summary>
    /// Member names must match the status strings the SDK returns, because the listeners convert
    /// those strings with a case-sensitive Enum.Parse.
    /// </summary>
    private enum UserDataStatus
    {
        SUCCESSFUL,
        NOT_SUPPORTED,
        FAILED
    }

    private enum PurchaseStatus
    {
        SUCCESSFUL,
        NOT_SUPPORTED,
        INVALID_SKU,
        FAILED,
        ALREADY_PURCHASED
    }
    
    private enum GetProductStatus
    {
        SUCCESSFUL,
        NOT_SUPPORTED,
        FAILED
    }
    
    private enum PURCHASE_UPDATE_STATUS {
        SUCCESSFUL,
        NOT_SUPPORTED,
        FAILED
    }

    public override void Init()
    {
        iapService = AmazonIapV2Impl.Instance;
        // The answer arrives in the GetUserData listener, which sets canMakePayments and
        // marketplace.
        iapService.GetUserData();
    }

    public override string GetConfigKey() => "IAPkeyAmazon";

    public override void PopulateProduct(ref StoreProduct storeProduct, object storeData)
    {
        var productData = (ProductData) storeData;

        storeProduct.title = productData.Title;
        storeProduct.description = productData.Description;
        storeProduct.price = productData.Price;
        storeProduct.formattedPrice = productData.Price;

        // Splits a price string into leading non-digits, whole digits, an optional dot-decimal
        // part and trailing non-digits. For "$4.99" the trimmed groups are "$", "4", ".99" and "".
        // For "12.00 €" they are "", "12", ".00" and "€".
        System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(@"(\D*)([0-9]*)(\.[0-9]*)?(\D*)");
        Match m = rx.Match(productData.Price);

        var currency = m.Groups[1].Value.Trim();
        var wholePart = m.Groups[2].Value.Trim();
        var decimalPart = m.Groups[3].Value.Trim();
        var endCurrency = m.Groups[4].Value.Trim();

        // Joins the digit groups and parses them with invariant culture, so "4" + ".99" gives 4.99
        // and 4,990,000 micros. The price text must contain digits for the parse to succeed.
        storeProduct.priceAmount = Double.Parse(wholePart + decimalPart, CultureInfo.InvariantCulture);
        storeProduct.priceAmountMicros = (long) (storeProduct.priceAmount * 1000000L);

        // A leading symbol wins over a trailing one. If neither is present, currencySymbol keeps
        // its earlier value.
        if(!String.IsNullOrEmpty(currency)) {
            storeProduct.currencySymbol = currency;
        } else if(!String.IsNullOrEmpty(endCurrency)) {
            storeProduct.currencySymbol = endCurrency;
        }

        string currentCurrency;
        // The currency code comes from the marketplace, not from the price text.
        RalrezoIAP.CountryToCurrency.TryGetValue(marketplace, out currentCurrency);
        storeProduct.currencyCode = currentCurrency;
    }

    public override void Buy(string productId)
    {
        var input = new SkuInput();
        input.Sku = productId;
        // Saved before the request so the purchase listener can find the product when the
        // asynchronous response arrives.
        currentSkuBuying = productId;
        iapService.Purchase(input);
    }

    public override void RestorePurchases() 
    {
        var input = new ResetInput();   
        // Reset false asks for purchase updates since the last sync instead of the full history.
        // The receipts arrive in the purchase-updates listener.
        input.Reset = false;
        iapService.GetPurchaseUpdates(input);
        // Restore success is dispatched right after the request is sent, before any receipts come
        // back.
        RalrezoIAP.GetInstance().DispatchOnRestore(true);
    }

    public override void RequestProducts(string[] productIds) 
    {
        // Cleared here and set true again only by the product-data listener on success.
        productsReceivedFromStore = false;

        var input = new SkusInput(); 
        input.Skus = new System.Collections.Generic.List<string>(productIds);
        iapService.GetProductData(input);
    }

    public override void SubscribeEvents() 
    {
        var manager = RalrezoIAP.GetInstance();

        // User data listener. Any status other than SUCCESSFUL turns purchasing off and leaves
        // marketplace unchanged.
        iapService.AddGetUserDataResponseListener(result =>
        {
            var data = result.AmazonUserData;
            
            Debug.LogFormat("[Amazon IAP] GetUserData requestId={0}, status={1}", result.RequestId, result.Status);
            var userStatus = (UserDataStatus) Enum.Parse(typeof(UserDataStatus), result.Status);
            switch(userStatus) {
                case UserDataStatus.SUCCESSFUL:
                    Debug.LogFormat("[Amazon IAP- GetUserData] userID={0}, marketplace={1})", data.UserId, data.Marketplace);

                    canMakePayments = true;
                    marketplace = data.Marketplace;
                    break;
                default:
                    canMakePayments = false;
                    break;
            }
        });
        
        // Product data listener. On success, only SKUs already registered with the manager are
        // populated, returned SKUs the manager doesn't know are ignored, and unavailable SKUs are
        // only logged.
        iapService.AddGetProductDataResponseListener(result =>
        {
            var productDataMap = result.ProductDataMap;
            var unavailableSkus = result.UnavailableSkus;
            Debug.LogFormat("[Amazon IAP] GetProductData requestId={0}, status={1}", result.RequestId, result.Status);
            var productStatus = (GetProductStatus) Enum.Parse(typeof(GetProductStatus), result.Status);
            switch(productStatus) {
                case GetProductStatus.SUCCESSFUL:
                    // loop through included SKUs
                    Debug.LogFormat("[Amazon IAP - GetProductData] Unavailable SKUS= {0}", string.Join(",", unavailableSkus.ToArray()));

                    foreach (var productDataEntry in productDataMap)
                    {
                        var productData = productDataEntry.Value;
                        Debug.LogFormat("[Amazon IAP - GetProductData] ProductData: sku={0}, productType={1}, price={2}, title={3}, description={4}, smallIcon={5}", productData.Sku, productData.ProductType, productData.Price, productData.Title, productData.Description, productData.SmallIconUrl);
                        var productSku = productData.Sku;
                        if (manager.GetStoreProduct(ProductPlatform, productSku) != null)
                        {
                            var storeProduct = manager.GetStoreProduct(ProductPlatform, productSku);
                            PopulateProduct(ref storeProduct, productData);
                        }
                    }
                    
                    // The flag and the success dispatch come after every entry is filled, so
                    // listeners see complete prices.
                    productsReceivedFromStore = true;
                    manager.DispatchOnRequestProducts(true);

                    break;
                // NOT_SUPPORTED and FAILED both report a failed product request, and
                // productsReceivedFromStore stays false.
                default:
                    DebugSystem.LogError("Item_Refresh_Fail", "Error refreshing values because of => " + result.Status);
                    manager.DispatchOnRequestProducts(false);
                    break;
            }
        });

        // Purchase listener. Only SUCCESSFUL goes on to validation; INVALID_SKU, ALREADY_PURCHASED
        // and every other status dispatch Fail with no product.
        iapService.AddPurchaseResponseListener(result =>
        {
            var data = result.AmazonUserData;
            var purchase = result.PurchaseReceipt;
            Debug.LogFormat("[Amazon IAP] PurchaseResponse requestId={0}, status={1}", result.RequestId, result.Status);
            var status = (PurchaseStatus) Enum.Parse(typeof(PurchaseStatus), result.Status);
            switch (status) {
                case PurchaseStatus.SUCCESSFUL:
                    Debug.LogFormat("[Amazon IAP - PurchaseResponse] UserData: userId={0}, marketplace={1}", data.UserId, data.Marketplace);
                    Debug.LogFormat("[Amazon IAP - PurchaseResponse] Receipt: sku={0}, skuParent={1}, receiptId={2}, purchaseDate={3}, productType={4}, cancelDate={5}", currentSkuBuying, purchase.Sku, purchase.ReceiptId, purchase.PurchaseDate, purchase.ProductType, purchase.CancelDate);
                    CheckReceipt(purchase, currentSkuBuying, data);
                    break;
                default:
                    DebugSystem.LogError("Purchase_Fail", "Error purchasing the product => " + result.Status);
                    manager.DispatchOnBuy(RalrezoIAP.PurchaseStatus.Fail, null);
                    break;
            }
        });
        
        // Purchase-updates listener. Every receipt is registered with the manager. A receipt whose
        // SKU is in IAPProductsToCheck sets the PLAYERPREFS_KEY_OLD_PURCHASE flag, hides the wait
        // screen and refreshes the home UI, once for each matching receipt.
        iapService.AddGetPurchaseUpdatesResponseListener(result =>
        {
            var data = result.AmazonUserData;
            var purchases = result.Receipts;
            var hasMore = result.HasMore;

            List<string> IAPProductsToCheck = new List<string>(Config.StandaloneData.standalone.IAPProductsToCheck);

            for (int i = 0; i < result.Receipts.Count; i++)
            {
                manager.AddPurchase(result.Receipts[i].Sku);
                if (IAPProductsToCheck.Contains(result.Receipts[i].Sku))
                {
                    PlayerPrefs.SetInt(RalrezoIAP.PLAYERPREFS_KEY_OLD_PURCHASE, 1);
                    WaitScreen.Hide(false);
                    UIMgr.GetInstance().GetController<IHome>().RefreshUI();
                }

            }

            Debug.LogFormat("[Amazon IAP] GetPurchaseUpdates requestId={0}, status={1}", result.RequestId,result.Status);
            Debug.LogFormat("[Amazon IAP - GetPurchaseUpdates] UserData: userId={0}, marketplace={1}", data.UserId, data.Marketplace);

            for(var i = 0; i < purchases.Count; i++) {
                var purchase = purchases[i];
                Debug.LogFormat("[Amazon IAP - GetPurchaseUpdates] Receipt: sku={0}, receiptId={1}, purchaseDate={2}, productType={3}, cancelDate={4}", purchase.Sku, purchase.ReceiptId, purchase.PurchaseDate, purchase.ProductType, purchase.CancelDate);
            }
            Debug.LogFormat("[Amazon IAP - GetPurchaseUpdates] HasMore: userId={0}", hasMore);
        });
    }

    /// <summary>
    /// Validates a successful Amazon purchase with the backend. The user is marked subscribed and
    /// given the product's currency code before the request goes out. A SKU the manager doesn't
    /// know ends in Fail before any request is made.
    /// </summary>
    private void CheckReceipt(com.amazon.device.iap.cpt.PurchaseReceipt purchase, string productSku, AmazonUserData amazonUserData)
    {
        var iapManager = RalrezoIAP.GetInstance();
        var manager = RalrezoManager.GetInstance();
        var api = RalrezoAPI.getInstance();
        // Set before validation. Only a failure whose error codes don't include 601 turns it off
        // again.
        manager.user.Subscribed = true;

        var product = iapManager.GetStoreProduct(ProductPlatform, productSku);
        if (product == null)
        {
            DebugSystem.LogError("Send_Receipt", "Error while sending receipt is null =>" + productSku);
            iapManager.DispatchOnBuy(RalrezoIAP.PurchaseStatus.Fail, null);
            return;
        }
        manager.user.currency = product.currencyCode;

        // The Amazon user id and receipt id identify the purchase, while Months and priceAmount
        // come from the populated StoreProduct.
        var receiptJSON = api.createReceipt(product.Months, amazonUserData.UserId, purchase.ReceiptId, productSku, product.priceAmount, "amazon");

        api.sendReceipt(receiptJSON, (result, txt, errorCodes) =>
        {
            if (result == false)
            {
                // An error list that contains 601, or no error codes at all, keeps the
                // subscription and queues the serialized receipt in pendingReceipts, which is
                // persisted with SaveFile. Any other codes revoke the subscription. Both paths
                // still dispatch Fail.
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

            // Fulfillment is reported to Amazon only after the backend accepts the receipt.
            var notifyFulfillmentInput = new NotifyFulfillmentInput();
            notifyFulfillmentInput.ReceiptId = purchase.ReceiptId;
            notifyFulfillmentInput.FulfillmentResult = "FULFILLED";
            iapService.NotifyFulfillment(notifyFulfillmentInput);

            iapManager.DispatchOnBuy(RalrezoIAP.PurchaseStatus.Success, iapManager.GetStoreProduct(ProductPlatform, productSku));

        });
    }
}
