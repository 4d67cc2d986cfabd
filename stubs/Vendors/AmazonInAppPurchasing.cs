// Stand-in for the Amazon In-App Purchasing Android SDK (Com.Amazon.Inapp.Purchasing), which can't
// be had off Android. It takes no payment: every purchase request is answered Failed, unless a
// test's own call has set TestAnswersPaid.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Com.Amazon.Inapp.Purchasing
{
	public class BasePurchasingObserver
	{
		public BasePurchasingObserver(Context context)
		{
		}

		public virtual void OnSdkAvailable(bool isSandboxMode)
		{
		}

		public virtual void OnItemDataResponse(ItemDataResponse response)
		{
		}

		public virtual void OnPurchaseResponse(PurchaseResponse response)
		{
		}
	}

	public class Item
	{
		public enum ItemType
		{
			Entitled,
		}

		public string Sku { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string Price { get; set; }

		public ItemType GetItemType()
		{
			return ItemType.Entitled;
		}
	}

	public class ItemDataResponse
	{
		public IDictionary<string, Item> ItemData { get; set; }
	}

	public class Receipt
	{
		public string Sku { get; set; }
		public string PurchaseToken { get; set; }
	}

	public class PurchaseResponse
	{
		public enum PurchaseRequestStatus
		{
			Successful,
			Failed,
			AlreadyEntitled,
		}

		PurchaseRequestStatus status;

		public PurchaseResponse(string requestId, Receipt receipt, PurchaseRequestStatus status)
		{
			RequestId = requestId;
			Receipt = receipt;
			this.status = status;
		}

		public string RequestId { get; private set; }
		public Receipt Receipt { get; private set; }

		public PurchaseRequestStatus GetPurchaseRequestStatus()
		{
			return status;
		}
	}

	public static class PurchasingManager
	{
		static BasePurchasingObserver observer;
		static int lastRequestId;

		/// <summary>
		/// False: every purchase is refused. Only a test's own call sets it; no start path,
		/// setting or file does.
		/// </summary>
		public static bool TestAnswersPaid;

		static string NextRequestId()
		{
			lastRequestId++;
			return "amazon-request-" + lastRequestId;
		}

		public static void RegisterObserver(BasePurchasingObserver purchasingObserver)
		{
			// Only stores the observer. OnSdkAvailable is never called, while the Amazon SDK calls
			// it after registration.
			observer = purchasingObserver;
		}

		public static string InitiateGetUserIdRequest()
		{
			return NextRequestId();
		}

		public static string InitiateItemDataRequest(ICollection<string> skus)
		{
			string requestId = NextRequestId();
			Console.WriteLine("[AmazonIAP] Item data request: {0}", string.Join(", ", skus));
			if (observer != null)
			{
				// Answered at once, before the request id is returned, and with no items whatever
				// the SKUs. The Amazon SDK answers its observer later, with the data of the SKUs
				// it knows.
				observer.OnItemDataResponse(new ItemDataResponse { ItemData = new Dictionary<string, Item>() });
			}
			return requestId;
		}

		public static string InitiatePurchaseRequest(string sku)
		{
			string requestId = NextRequestId();
			Console.WriteLine("[AmazonIAP] Purchase request {0}: {1}", sku, TestAnswersPaid ? "paid (test)" : "refused");
			if (observer != null)
			{
				if (TestAnswersPaid)
				{
					observer.OnPurchaseResponse(new PurchaseResponse(requestId, new Receipt { Sku = sku, PurchaseToken = requestId }, PurchaseResponse.PurchaseRequestStatus.Successful));
				}
				else
				{
					observer.OnPurchaseResponse(new PurchaseResponse(requestId, null, PurchaseResponse.PurchaseRequestStatus.Failed));
				}
			}
			return requestId;
		}
	}
}
