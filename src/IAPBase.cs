/*
 * Abstract contract that every store adapter implements for the shared IAP manager. Subclasses set
 * canMakePayments and productsReceivedFromStore as their store answers, and SubscribeEvents wires
 * up the store callbacks.
 */
using static Belsadex.Bravetor.Analytics.Events;

public abstract class IAPBase
{
    public bool canMakePayments;
    public bool productsReceivedFromStore;

    public abstract ProductPlatform ProductPlatform { get; }
    public abstract void Init();
    public abstract void Buy(string id);
    public abstract void RequestProducts(string[] productIds);
    public abstract void RestorePurchases();
    public abstract string GetConfigKey();

    public abstract void SubscribeEvents();
    public abstract void PopulateProduct(ref StoreProduct storeProduct, object storeData);
}
