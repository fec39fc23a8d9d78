// Stand-in for Prime31's Google Play In-App Billing plugin (Prime31.GoogleIAB, GoogleIABManager): billing supported, nothing owned, purchases fail unless a test completes one.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class GoogleSkuInfo
	{
		public string title;
		public string price;
		public string type = "subs";
		public string description;
		public string productId;
		public string priceCurrencyCode;
		public long priceAmountMicros;
		public override string ToString() { return string.Format("<GoogleSkuInfo> {0}: {1}", productId, price); }
	}

	public class GooglePurchase
	{
		public string packageName;
		public string orderId;
		public string productId;
		public string developerPayload;
		public long purchaseTime;
		public int purchaseState;
		public string purchaseToken;
		public string signature;
		public string type = "subs";
		public string originalJson;
		public override string ToString() { return string.Format("<GooglePurchase> {0}: {1}", productId, orderId); }
	}

	public class GoogleIABManager : MonoBehaviour
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void RaiseBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void RaiseInventory(List<GooglePurchase> p, List<GoogleSkuInfo> s) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(p, s); }
		internal static void RaiseAwaiting(string data, string sig) { if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(data, sig); }
		internal static void RaiseSucceeded(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
		internal static void RaiseFailed(string e, int r) { if (purchaseFailedEvent != null) purchaseFailedEvent(e, r); }

		internal static void ClearEvents()
		{
			billingSupportedEvent = null; billingNotSupportedEvent = null; queryInventorySucceededEvent = null; queryInventoryFailedEvent = null;
			purchaseCompleteAwaitingVerificationEvent = null; purchaseSucceededEvent = null; purchaseFailedEvent = null;
			consumePurchaseSucceededEvent = null; consumePurchaseFailedEvent = null;
		}
	}

	public static class GoogleIAB
	{
		// Stand-in only: the store's answers, which tests may change.
		public static readonly Dictionary<string, GoogleSkuInfo> StandIn_Products = new Dictionary<string, GoogleSkuInfo>();
		public static readonly List<GooglePurchase> StandIn_OwnedPurchases = new List<GooglePurchase>();
		public static readonly List<string> StandIn_Calls = new List<string>();
		// Response code given to purchaseFailedEvent (1 = Google's USER_CANCELED).
		public static int StandIn_FailResponse = 1;
		static bool completeNext;
		static string nextOrderId, nextToken;

		// Stand-in only: the next purchaseProduct succeeds (as if the user had paid), once.
		public static void StandIn_CompleteNextPurchase(string orderId = "GPA.standin-order", string purchaseToken = "standin-token")
		{
			completeNext = true; nextOrderId = orderId; nextToken = purchaseToken;
		}

		// Stand-in only: forget products, purchases, pending success, calls and event subscribers.
		public static void StandIn_Reset()
		{
			StandIn_Products.Clear(); StandIn_OwnedPurchases.Clear(); StandIn_Calls.Clear();
			StandIn_FailResponse = 1; completeNext = false;
			GoogleIABManager.ClearEvents();
		}

		public static void init(string publicKey)
		{
			StandIn_Calls.Add("init");
			// Always reports billing as supported and ignores publicKey, whereas the Prime31
			// plugin raises billingSupportedEvent or billingNotSupportedEvent according to the
			// device's Google Play billing service.
			StandInLoop.Next(GoogleIABManager.RaiseBillingSupported);
		}

		public static void setAutoVerifySignatures(bool shouldVerify) { StandIn_Calls.Add("setAutoVerifySignatures " + shouldVerify); }

		public static void queryInventory(string[] skus)
		{
			StandIn_Calls.Add("queryInventory " + string.Join(",", skus ?? new string[0]));
			var infos = new List<GoogleSkuInfo>();
			foreach (string sku in skus ?? new string[0])
			{
				GoogleSkuInfo info;
				if (!StandIn_Products.TryGetValue(sku, out info))
					info = new GoogleSkuInfo { productId = sku, title = sku, description = sku, price = "$4.99", priceAmountMicros = 4990000, priceCurrencyCode = "USD" };
				infos.Add(info);
			}
			var owned = new List<GooglePurchase>(StandIn_OwnedPurchases);
			StandInLoop.Next(() => GoogleIABManager.RaiseInventory(owned, infos));
		}

		public static void purchaseProduct(string sku) { purchaseProduct(sku, string.Empty); }

		public static void purchaseProduct(string sku, string developerPayload)
		{
			StandIn_Calls.Add("purchaseProduct " + sku);
			if (!completeNext)
			{
				int code = StandIn_FailResponse;
				StandInLoop.Next(() => GoogleIABManager.RaiseFailed("User canceled the purchase", code));
				return;
			}
			completeNext = false;
			var p = new GooglePurchase
			{
				packageName = string.Empty, orderId = nextOrderId, productId = sku, developerPayload = developerPayload,
				purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), purchaseState = 0, purchaseToken = nextToken, signature = "standin-signature",
			};
			p.originalJson = string.Format("{{\"orderId\":\"{0}\",\"productId\":\"{1}\",\"purchaseToken\":\"{2}\"}}", p.orderId, p.productId, p.purchaseToken);
			// The bought product is not added to StandIn_OwnedPurchases, so a later queryInventory
			// here does not list it, unlike Google Play, where a purchase stays owned until it is
			// consumed.
			StandInLoop.Next(() => { GoogleIABManager.RaiseAwaiting(p.originalJson, p.signature); GoogleIABManager.RaiseSucceeded(p); });
		}
	}
}
