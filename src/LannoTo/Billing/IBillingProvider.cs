/*
 * Purchase kinds and a billing contract: buy an SKU with a boolean callback, fetch item details
 * for a list of SKUs, list purchased items, and raise events on success or failure.
 */
namespace LannoTo.Billing
{
	using System;
	using System.Collections.Generic;
	
	public enum PurchaseType
	{
		InAppPurchase,
		Subscription,	
	}
	
    public interface IBillingProvider
    {
        event EventHandler OnPurchaseFailed;
        event EventHandler<Purchase> OnPurchaseSuccess;
        void Buy(string sku, Action<bool> callback);
        void SkuDetails(List<string> skuList, Action<IList<InappItem>> callback);
        List<string> PurchasedItems();
    }
}
