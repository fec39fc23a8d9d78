// Stand-in for the Amazon In-App Purchasing plugin (com.amazon.device.iap.cpt): a signed-in user with nothing bought; purchases fail unless a test completes one.
using System;
using System.Collections.Generic;

namespace com.amazon.device.iap.cpt
{
	public class RequestOutput { public string RequestId; }
	public class SkuInput { public string Sku; }
	public class SkusInput { public List<string> Skus; }
	public class ResetInput { public bool Reset; }
	public class NotifyFulfillmentInput { public string ReceiptId; public string FulfillmentResult; }

	public class AmazonUserData { public string UserId; public string Marketplace; }

	public class ProductData
	{
		public string Sku, ProductType, Description, Price, SmallIconUrl, Title;
		public int CoinsRewardAmount;
	}

	public class PurchaseReceipt
	{
		public string ReceiptId, Sku, ProductType;
		public long CancelDate, PurchaseDate;
	}

	public class GetUserDataResponse { public string RequestId; public AmazonUserData AmazonUserData; public string Status; }
	public class GetProductDataResponse
	{
		public string RequestId; public Dictionary<string, ProductData> ProductDataMap; public List<string> UnavailableSkus; public string Status;
	}
	public class PurchaseResponse { public string RequestId; public AmazonUserData AmazonUserData; public PurchaseReceipt PurchaseReceipt; public string Status; }
	public class GetPurchaseUpdatesResponse
	{
		public string RequestId; public AmazonUserData AmazonUserData; public List<PurchaseReceipt> Receipts; public string Status; public bool HasMore;
	}

	public delegate void GetUserDataResponseDelegate(GetUserDataResponse eventName);
	public delegate void GetProductDataResponseDelegate(GetProductDataResponse eventName);
	public delegate void PurchaseResponseDelegate(PurchaseResponse eventName);
	public delegate void GetPurchaseUpdatesResponseDelegate(GetPurchaseUpdatesResponse eventName);

	public interface IAmazonIapV2
	{
		RequestOutput GetUserData();
		RequestOutput Purchase(SkuInput skuInput);
		RequestOutput GetProductData(SkusInput skusInput);
		RequestOutput GetPurchaseUpdates(ResetInput resetInput);
		void NotifyFulfillment(NotifyFulfillmentInput notifyFulfillmentInput);
		void AddGetUserDataResponseListener(GetUserDataResponseDelegate responseDelegate);
		void RemoveGetUserDataResponseListener(GetUserDataResponseDelegate responseDelegate);
		void AddGetProductDataResponseListener(GetProductDataResponseDelegate responseDelegate);
		void RemoveGetProductDataResponseListener(GetProductDataResponseDelegate responseDelegate);
		void AddPurchaseResponseListener(PurchaseResponseDelegate responseDelegate);
		void RemovePurchaseResponseListener(PurchaseResponseDelegate responseDelegate);
		void AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate responseDelegate);
		void RemoveGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate responseDelegate);
	}

	public class AmazonIapV2Impl : IAmazonIapV2
	{
		static AmazonIapV2Impl instance;
		public static IAmazonIapV2 Instance { get { if (instance == null) instance = new AmazonIapV2Impl(); return instance; } }

		// Stand-in only: the store's answers, which tests may change.
		public static readonly AmazonUserData StandIn_User = new AmazonUserData { UserId = "standin-amazon-user", Marketplace = "US" };
		public static readonly Dictionary<string, ProductData> StandIn_Products = new Dictionary<string, ProductData>();
		public static readonly List<PurchaseReceipt> StandIn_OwnedReceipts = new List<PurchaseReceipt>();
		public static readonly List<string> StandIn_Calls = new List<string>();
		static bool completeNext;
		static string nextReceiptId;

		// Stand-in only: the next Purchase succeeds (as if the user had paid), once.
		public static void StandIn_CompleteNextPurchase(string receiptId = "standin-receipt") { completeNext = true; nextReceiptId = receiptId; }

		// Stand-in only: a fresh store (new instance, so no listeners), nothing owned.
		public static void StandIn_Reset()
		{
			instance = null; completeNext = false;
			StandIn_Products.Clear(); StandIn_OwnedReceipts.Clear(); StandIn_Calls.Clear();
			StandIn_User.UserId = "standin-amazon-user"; StandIn_User.Marketplace = "US";
		}

		GetUserDataResponseDelegate userData;
		GetProductDataResponseDelegate productData;
		PurchaseResponseDelegate purchase;
		GetPurchaseUpdatesResponseDelegate purchaseUpdates;
		int requests;

		RequestOutput NewRequest(string call)
		{
			StandIn_Calls.Add(call);
			return new RequestOutput { RequestId = "standin-request-" + (++requests) };
		}

		static AmazonUserData User() { return new AmazonUserData { UserId = StandIn_User.UserId, Marketplace = StandIn_User.Marketplace }; }

		public RequestOutput GetUserData()
		{
			var r = NewRequest("GetUserData");
			StandInLoop.Next(() => { if (userData != null) userData(new GetUserDataResponse { RequestId = r.RequestId, AmazonUserData = User(), Status = "SUCCESSFUL" }); });
			return r;
		}

		public RequestOutput GetProductData(SkusInput skusInput)
		{
			var r = NewRequest("GetProductData");
			var map = new Dictionary<string, ProductData>();
			var unavailable = new List<string>();
			// Every requested SKU comes back in ProductDataMap, and an unknown one gets an
			// invented subscription priced "$4.99", so UnavailableSkus stays empty here, while the
			// Amazon store lists SKUs it does not know in UnavailableSkus.
			foreach (string sku in skusInput != null && skusInput.Skus != null ? skusInput.Skus : new List<string>())
			{
				ProductData d;
				if (!StandIn_Products.TryGetValue(sku, out d))
					d = new ProductData { Sku = sku, ProductType = "SUBSCRIPTION", Title = sku, Description = sku, Price = "$4.99", SmallIconUrl = string.Empty };
				map[sku] = d;
			}
			StandInLoop.Next(() => { if (productData != null) productData(new GetProductDataResponse { RequestId = r.RequestId, ProductDataMap = map, UnavailableSkus = unavailable, Status = "SUCCESSFUL" }); });
			return r;
		}

		public RequestOutput Purchase(SkuInput skuInput)
		{
			var r = NewRequest("Purchase " + (skuInput != null ? skuInput.Sku : null));
			var resp = new PurchaseResponse { RequestId = r.RequestId, AmazonUserData = User(), Status = "FAILED" };
			// A purchase succeeds only after StandIn_CompleteNextPurchase, and only once;
			// otherwise the answer is FAILED at once, where the Amazon plugin opens the store's
			// purchase dialog and reports what the user chose.
			if (completeNext && skuInput != null)
			{
				completeNext = false;
				long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
				resp.Status = "SUCCESSFUL";
				resp.PurchaseReceipt = new PurchaseReceipt { ReceiptId = nextReceiptId, Sku = skuInput.Sku, ProductType = "SUBSCRIPTION", PurchaseDate = now };
			}
			StandInLoop.Next(() => { if (purchase != null) purchase(resp); });
			return r;
		}

		public RequestOutput GetPurchaseUpdates(ResetInput resetInput)
		{
			var r = NewRequest("GetPurchaseUpdates");
			// resetInput is ignored, so every owned receipt comes back at once in one page with
			// HasMore false, while the Amazon plugin returns only changes since the last call
			// unless Reset is true.
			var receipts = new List<PurchaseReceipt>(StandIn_OwnedReceipts);
			StandInLoop.Next(() => { if (purchaseUpdates != null) purchaseUpdates(new GetPurchaseUpdatesResponse { RequestId = r.RequestId, AmazonUserData = User(), Receipts = receipts, Status = "SUCCESSFUL", HasMore = false }); });
			return r;
		}

		/// <summary>
		/// This only records the call, where the Amazon plugin reports the fulfillment result to
		/// the store.
		/// </summary>
		public void NotifyFulfillment(NotifyFulfillmentInput input) { StandIn_Calls.Add("NotifyFulfillment " + (input != null ? input.ReceiptId + " " + input.FulfillmentResult : null)); }

		public void AddGetUserDataResponseListener(GetUserDataResponseDelegate d) { userData += d; }
		public void RemoveGetUserDataResponseListener(GetUserDataResponseDelegate d) { userData -= d; }
		public void AddGetProductDataResponseListener(GetProductDataResponseDelegate d) { productData += d; }
		public void RemoveGetProductDataResponseListener(GetProductDataResponseDelegate d) { productData -= d; }
		public void AddPurchaseResponseListener(PurchaseResponseDelegate d) { purchase += d; }
		public void RemovePurchaseResponseListener(PurchaseResponseDelegate d) { purchase -= d; }
		public void AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate d) { purchaseUpdates += d; }
		public void RemoveGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate d) { purchaseUpdates -= d; }
	}
}
