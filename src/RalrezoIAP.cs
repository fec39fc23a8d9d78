using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The in-app purchase hub on the "RalrezoManager" object. Init prepares it at start and
/// InitOnline once the server session is up. It holds the config's products per store, creates
/// the store back-end for Config.platform (Stripe as well, when asked for) and passes purchases
/// to it. A purchase becomes a subscription only when the server accepts its receipt
/// (POST /receipts); receipts the server could not check are kept and sent again online.
/// </summary>
public class RalrezoIAP : MonoBehaviour
{
	/// <summary>Why a purchase failed; code is a store error key ("" when unknown).</summary>
	public class ErrorResult
	{
		public string code;

		public ErrorResult()
		{
			code = string.Empty;
		}
	}

	public enum PurchaseStatus
	{
		Success,
		Fail,
		Cancelled
	}

	public delegate void OnBuyTryDelegate(PurchaseStatus status, ErrorResult error);

	public event OnBuyTryDelegate OnBuyTryEvent;
	public event Action<bool> OnRequestProductsEvent;
	public event Action<bool> OnRestore;

	/// <summary>Set to 1 when the store reports one of the old products of IAPProductsToCheck.</summary>
	public const string PLAYERPREFS_KEY_OLD_PURCHASE = "IAPOldPurchase";

	private const string PENDING_RECEIPTS_FILE = "pendingReceipts";

	/// <summary>Amazon marketplace to ISO currency.</summary>
	public static Dictionary<string, string> CountryToCurrency = new Dictionary<string, string>
	{
		{ "US", "USD" }, { "GB", "GBP" }, { "DE", "EUR" }, { "FR", "EUR" }, { "ES", "EUR" }, { "IT", "EUR" },
		{ "JP", "JPY" }, { "CA", "CAD" }, { "BR", "BRL" }, { "AU", "AUD" }, { "IN", "INR" }, { "MX", "MXN" }
	};

	private static Dictionary<string, string> s_currencySigns = new Dictionary<string, string>
	{
		{ "USD", "$" }, { "EUR", "€" }, { "GBP", "£" }, { "JPY", "¥" }, { "CAD", "CA$" }, { "BRL", "R$" },
		{ "AUD", "A$" }, { "INR", "₹" }, { "MXN", "MX$" }
	};

	private static RalrezoIAP s_instance;

	/// <summary>The store skus the stores report as bought.</summary>
	public List<string> purchases = new List<string>();
	/// <summary>Serialized receipts the server has not checked yet.</summary>
	public List<string> pendingReceipts = new List<string>();

	private Dictionary<ProductPlatform, IAPBase> m_stores = new Dictionary<ProductPlatform, IAPBase>();
	private Dictionary<ProductPlatform, List<StoreProduct>> m_products = new Dictionary<ProductPlatform, List<StoreProduct>>();
	private bool m_sendingPending;

	public bool initialized { get; private set; }
	public bool initializedOnline { get; private set; }

	public static RalrezoIAP GetInstance()
	{
		if (s_instance == null)
			s_instance = FindObjectOfType<RalrezoIAP>();
		return s_instance;
	}

	void Awake()
	{
		if (s_instance == null)
			s_instance = this;
	}

	void OnDestroy()
	{
		if (s_instance == this)
			s_instance = null;
	}

	/// <summary>Creates the back-end of Config.platform and reads the receipts left pending.</summary>
	public void Init()
	{
		GetStore(GetDefaultPlatform());
		LoadFile();
		initialized = true;
	}

	/// <summary>Asks the store for its prices and sends the pending receipts to the server again.</summary>
	public void InitOnline()
	{
		RefreshProductsInfo();
		SendPendingReceipts();
		initializedOnline = true;
	}

	#region PRICES
	public static double GetPrice(long micros)
	{
		return micros / 1000000d;
	}

	/// <summary>"USD" gives "$"; an unknown code is given back as it is.</summary>
	public static string GetCurrencySign(string iso)
	{
		if (string.IsNullOrEmpty(iso))
			return string.Empty;
		string sign;
		return s_currencySigns.TryGetValue(iso.ToUpperInvariant(), out sign) ? sign : iso;
	}

	public string GetDefaultPlatformCurrency()
	{
		foreach (StoreProduct product in GetProducts(GetDefaultPlatform()))
		{
			if (!string.IsNullOrEmpty(product.currencyCode))
				return product.currencyCode;
		}
		User user = RalrezoManager.GetInstance() != null ? RalrezoManager.GetInstance().user : null;
		if (user != null && !string.IsNullOrEmpty(user.currency))
			return user.currency;
		return "USD";
	}
	#endregion

	#region PLATFORMS
	public ProductPlatform GetDefaultPlatform()
	{
		switch (Config.platform)
		{
			case Config.Platform.Amazon:
				return ProductPlatform.Amazon;
			case Config.Platform.IOs:
				return ProductPlatform.IOs;
			case Config.Platform.Galrotro:
				return ProductPlatform.Galrotro;
			default:
				return ProductPlatform.Google;
		}
	}

	/// <summary>The platform of a subscription as the server names it; Test when unknown.</summary>
	public ProductPlatform GetPlatformFromString(string platform)
	{
		switch ((platform ?? string.Empty).ToLowerInvariant())
		{
			case "google":
			case "android":
				return ProductPlatform.Google;
			case "amazon":
				return ProductPlatform.Amazon;
			case "ios":
			case "apple":
			case "itunes":
				return ProductPlatform.IOs;
			case "galrotro":
				return ProductPlatform.Galrotro;
			case "stripe":
				return ProductPlatform.Stripe;
			default:
				return ProductPlatform.Test;
		}
	}

	/// <summary>
	/// The back-end of a store, created, initialised and listened to on first use. iOS has none
	/// here, so it sells nothing.
	/// </summary>
	private IAPBase GetStore(ProductPlatform platform)
	{
		IAPBase store;
		if (m_stores.TryGetValue(platform, out store))
			return store;

		switch (platform)
		{
			case ProductPlatform.Google:
				store = new IAPGooglePlay();
				break;
			case ProductPlatform.Amazon:
				store = new IAPAmazon();
				break;
			case ProductPlatform.Galrotro:
				store = new IAPGalrotro();
				break;
			case ProductPlatform.Stripe:
				store = new IAPStripe();
				break;
		}

		m_stores[platform] = store;
		if (store != null)
		{
			store.Init();
			store.SubscribeEvents();
		}
		return store;
	}

	private string GetConfigKey(ProductPlatform platform)
	{
		IAPBase store = GetStore(platform);
		return store != null ? store.GetConfigKey() : "IAPkeyApple";
	}
	#endregion

	#region PRODUCTS
	/// <summary>
	/// The store's products, built from the config's payment list on first use: one for each entry
	/// with a sku under the store's key (Stripe: with "stripePlans" too).
	/// </summary>
	private List<StoreProduct> GetProducts(ProductPlatform platform)
	{
		List<StoreProduct> products;
		if (m_products.TryGetValue(platform, out products))
			return products;

		products = new List<StoreProduct>();
		JSON[] payment = ConfigJSONReader.Payment;
		if (payment == null)
			return products;

		string key = GetConfigKey(platform);
		foreach (JSON entry in payment)
		{
			string sku = entry.ToString(key, string.Empty);
			if (string.IsNullOrEmpty(sku))
				continue;
			if (platform == ProductPlatform.Stripe && entry.ToArray<JSON>("stripePlans").Length == 0)
				continue;

			StoreProduct product = new StoreProduct();
			product.platform = platform;
			product.InternalID = entry.ToString("id", string.Empty);
			product.storeId = sku;
			product.OfferID = entry.ToString("offerId", string.Empty);
			product.Months = entry.ToInt("months", 1);
			product.Data = entry;
			product.priceAmount = entry.ToDouble("price", 0);
			product.priceAmountMicros = (long)Math.Round(product.priceAmount * 1000000d);
			product.currencyCode = entry.ToString("currency", string.Empty);
			product.currencySymbol = GetCurrencySign(product.currencyCode);
			product.price = product.priceAmount.ToString(System.Globalization.CultureInfo.InvariantCulture);
			product.formattedPrice = PriceHelper.FormatPrice((decimal)product.priceAmount, product.currencySymbol);
			products.Add(product);
		}
		m_products[platform] = products;
		return products;
	}

	/// <summary>The product a store knows by this sku, or null.</summary>
	public StoreProduct GetStoreProduct(ProductPlatform platform, string storeSku)
	{
		foreach (StoreProduct product in GetProducts(platform))
		{
			if (product.storeId == storeSku)
				return product;
		}
		return null;
	}

	/// <summary>The product with this config id in a store, or null.</summary>
	public StoreProduct GetPlatformStoreProduct(ProductPlatform platform, string internalId)
	{
		if (string.IsNullOrEmpty(internalId))
			return null;
		foreach (StoreProduct product in GetProducts(platform))
		{
			if (product.InternalID == internalId)
				return product;
		}
		return null;
	}

	public StoreProduct GetDefaultPlatformStoreProduct(string internalId)
	{
		return GetPlatformStoreProduct(GetDefaultPlatform(), internalId);
	}

	public void RefreshProductsInfo()
	{
		RefreshProductsInfoForPlatform(GetDefaultPlatform());
	}

	/// <summary>Asks the store for the prices of its products; OnRequestProductsEvent tells the answer.</summary>
	public void RefreshProductsInfoForPlatform(ProductPlatform platform)
	{
		IAPBase store = GetStore(platform);
		List<StoreProduct> products = GetProducts(platform);
		if (store == null || products.Count == 0)
		{
			DispatchOnRequestProducts(false);
			return;
		}

		string[] skus = new string[products.Count];
		for (int i = 0; i < skus.Length; i++)
			skus[i] = products[i].storeId;
		store.RequestProducts(skus);
	}

	public void AddPurchase(string sku)
	{
		if (!string.IsNullOrEmpty(sku) && !purchases.Contains(sku))
			purchases.Add(sku);
	}
	#endregion

	#region BUY
	public bool CanMakePayments()
	{
		IAPBase store = GetStore(GetDefaultPlatform());
		return store != null && store.canMakePayments;
	}

	/// <summary>
	/// Buys a config product through a store, by its sku there. OnBuyTryEvent tells the result;
	/// success comes only after the server has accepted the receipt.
	/// </summary>
	public void Buy(string internalId, ProductPlatform platform)
	{
		IAPBase store = GetStore(platform);
		StoreProduct product = GetPlatformStoreProduct(platform, internalId);
		if (store == null || product == null || !store.canMakePayments)
		{
			DebugSystem.LogError("Purchase_Fail", string.Format("Can't buy {0} on {1}", internalId, platform));
			DispatchOnBuy(PurchaseStatus.Fail, product);
			return;
		}
		store.Buy(product.storeId);
	}

	public void Restore()
	{
		IAPBase store = GetStore(GetDefaultPlatform());
		if (store == null)
		{
			DispatchOnRestore(false);
			return;
		}
		store.RestorePurchases();
	}

	public void DispatchOnBuy(PurchaseStatus status, StoreProduct product, ErrorResult e = null)
	{
		DebugSystem.Log(string.Format("[RalrezoIAP] Buy {0} => {1}", product != null ? product.storeId : "-", status));
		if (status == PurchaseStatus.Success && product != null)
			AddPurchase(product.storeId);
		if (OnBuyTryEvent != null)
			OnBuyTryEvent(status, e);
	}

	public void DispatchOnRequestProducts(bool success)
	{
		if (OnRequestProductsEvent != null)
			OnRequestProductsEvent(success);
	}

	public void DispatchOnRestore(bool success)
	{
		if (OnRestore != null)
			OnRestore(success);
	}
	#endregion

	#region PENDING RECEIPTS
	private static string GetFilePath()
	{
		return Path.Combine(AppController.GetPersistentDataPath(), PENDING_RECEIPTS_FILE);
	}

	/// <summary>Writes the pending receipts, one serialized receipt a line.</summary>
	public void SaveFile()
	{
		try
		{
			File.WriteAllLines(GetFilePath(), pendingReceipts.ToArray());
		}
		catch (Exception ex)
		{
			DebugSystem.LogError("RalrezoIAP.SaveFile", ex.Message);
		}
	}

	private void LoadFile()
	{
		pendingReceipts.Clear();
		try
		{
			if (File.Exists(GetFilePath()))
			{
				foreach (string line in File.ReadAllLines(GetFilePath()))
				{
					if (!string.IsNullOrEmpty(line))
						pendingReceipts.Add(line);
				}
			}
		}
		catch (Exception ex)
		{
			DebugSystem.LogError("RalrezoIAP.LoadFile", ex.Message);
		}
	}

	/// <summary>
	/// Sends each pending receipt to the server once more. One the server accepts, or refuses with
	/// a code other than 601 (receipt not checked yet), is dropped.
	/// </summary>
	private void SendPendingReceipts()
	{
		if (m_sendingPending || pendingReceipts.Count == 0)
			return;
		m_sendingPending = true;
		List<string> toSend = new List<string>(pendingReceipts);
		int answers = 0;
		foreach (string serialized in toSend)
		{
			string receipt = serialized;
			JSON json = new JSON();
			json.serialized = receipt;
			RalrezoAPI.getInstance().sendReceipt(json, (success, txt, errorCodes) =>
			{
				bool retry = !success && (errorCodes == null || errorCodes.Length == 0 || Array.IndexOf(errorCodes, 601) >= 0);
				if (!retry)
					pendingReceipts.Remove(receipt);
				if (++answers == toSend.Count)
				{
					m_sendingPending = false;
					SaveFile();
				}
			});
		}
	}
	#endregion
}
