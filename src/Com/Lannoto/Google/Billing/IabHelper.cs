// Stand-in for com/lannoto/google/billing/IabHelper, the billing library's helper over Google Play
// in-app billing, which can't be had off Android. Setup succeeds, but it takes no payment: every
// purchase is answered refused and nothing is owned, unless a test's own call has set TestAnswersPaid.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Com.Lannoto.Google.Billing {

	public class IabHelper : global::Java.Lang.Object {

		public interface IOnIabSetupFinishedListener {
			void OnIabSetupFinished (IabResult result);
		}

		public interface IOnIabPurchaseFinishedListener {
			void OnIabPurchaseFinished (IabResult result, Purchase info);
		}

		public interface IQueryInventoryFinishedListener {
			void OnQueryInventoryFinished (IabResult result, Inventory inv);
		}

		/// <summary>
		/// False: every purchase is refused. Only a test's own call sets it; no start path,
		/// setting or file does.
		/// </summary>
		public static bool TestAnswersPaid;

		public IabHelper (Context ctx, string base64PublicKey)
		{
		}

		public void StartSetup (IOnIabSetupFinishedListener listener)
		{
			listener.OnIabSetupFinished (new IabResult (0));
		}

		/// <summary>
		/// Answers at once: response 0 (OK) with a purchase when a test set TestAnswersPaid, else
		/// response 6 (error) with none.
		/// </summary>
		public void LaunchPurchaseFlow (Activity act, string sku, int requestCode, IOnIabPurchaseFinishedListener listener)
		{
			Console.WriteLine ("[GoogleBilling] Purchase {0} (request {1}): {2}", sku, requestCode, TestAnswersPaid ? "paid (test)" : "refused");
			if (TestAnswersPaid)
				listener.OnIabPurchaseFinished (new IabResult (0), new Purchase ());
			else
				listener.OnIabPurchaseFinished (new IabResult (6), null);
		}

		/// <summary>
		/// The stand-in starts no purchase activity, so there is no result of its own to consume.
		/// </summary>
		public bool HandleActivityResult (int requestCode, int resultCode, Intent data)
		{
			return false;
		}

		public void QueryInventoryAsync (bool querySkuDetails, IList<string> moreSkus, IQueryInventoryFinishedListener listener)
		{
			listener.OnQueryInventoryFinished (new IabResult (0), new Inventory ());
		}
	}
}
