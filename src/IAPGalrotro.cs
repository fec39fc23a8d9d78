/*
 * Galrotro store adapter that only reports its platform and config key. Init, product requests,
 * purchases and restores return without any store call or dispatch, so a caller waiting on
 * DispatchOnRequestProducts or DispatchOnBuy gets no callback from this class.
 */
using UnityEngine;

public class IAPGalrotro : IAPBase {
    public override ProductPlatform ProductPlatform => ProductPlatform.Galrotro;

    /// <summary>
    /// These enums have the same member names as the Amazon adapter's status enums.
    /// </summary>
    enum UserDataStatus
    {
        SUCCESSFUL,
        NOT_SUPPORTED,
        FAILED
    }

    enum PurchaseStatus
    {
        SUCCESSFUL,
        NOT_SUPPORTED,
        INVALID_SKU,
        FAILED,
        ALREADY_PURCHASED
    }
    
    enum GetProductStatus
    {
        SUCCESSFUL,
        NOT_SUPPORTED,
        FAILED
    }
    
    enum PURCHASE_UPDATE_STATUS {
        SUCCESSFUL,
        NOT_SUPPORTED,
        FAILED
    }

    private string marketplace;
    private string currentSkuBuying;
    public override void Init()
    {
    }

    public override string GetConfigKey() => "IAPkeyGalrotro";

    public override void PopulateProduct(ref StoreProduct storeProduct, object storeData)
    {
    }

    public override void Buy(string productId)
    {
    }

    public override void RestorePurchases() 
    {
    }

    public override void RequestProducts(string[] productIds) 
    {
    }

    public override void SubscribeEvents() 
    {
    }
}
