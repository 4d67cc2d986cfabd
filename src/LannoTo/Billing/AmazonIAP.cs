/*
 * Adapts Amazon's in-app purchasing observer to IBillingProvider. Initialize creates the single
 * instance, and OnStart registers it with PurchasingManager and opens a per-user store of bought
 * SKUs. Buy and SkuDetails start SDK requests and each keep one pending callback, which the
 * OnPurchaseResponse and OnItemDataResponse overrides run when the SDK answers. A spinner dialog
 * shows from Buy until the purchase response arrives.
 */
using System;
using System.Collections.Generic;
using Com.Amazon.Inapp.Purchasing;
using Android.App;
using LannoTo.Collections;

namespace LannoTo.Billing
{
	public class AmazonIAP : BasePurchasingObserver, IBillingProvider
	{
		protected static AmazonIAP instance;
		protected Activity activity;
		protected bool isAvailable;
		protected System.Action<IList<InappItem>> nextItemResponseAction;
		protected System.Action<bool> nextPurchaseResponseAction;
		protected string nextPurchaseRequestId;
		/// <summary>
		/// Maps a SKU to true for each successful or already-entitled purchase; it stays null until
		/// a user id is known.
		/// </summary>
		protected PersistentDictionary<string, bool> userPurchases;

		protected event EventHandler<Purchase> onPurchaseSuccess;

		protected event EventHandler onPurchaseFailed;

		public event EventHandler OnPurchaseFailed{
			add{ onPurchaseFailed += value;}
			remove{ onPurchaseFailed -= value;}
		}

		public event EventHandler<Purchase> OnPurchaseSuccess{
			add{ onPurchaseSuccess += value;}
			remove{ onPurchaseSuccess -= value;}
		}

		protected string currentUserId;
		protected string currentPurchaseSKU;
		protected static string failMessage = "Ooops something went wrong, please try again later.";
		protected ProgressDialog progressDialog;
		protected bool isProgressVisible;

		protected AmazonIAP (Activity activity) : base(activity)
		{
			this.activity = activity;
			this.isAvailable = false;

			progressDialog = new ProgressDialog (activity);
			progressDialog.SetMessage ("Please wait");
			progressDialog.SetProgressStyle (ProgressDialogStyle.Spinner);
			isProgressVisible = false;
		}

		/// <summary>
		/// Must run before Instance is read; a second call replaces the instance.
		/// </summary>
		public static void Initialize (Activity activity)
		{
			instance = new AmazonIAP (activity);
		}

		public static AmazonIAP Instance {
			get {
				return instance;
			}
		}

		public override void OnSdkAvailable (bool p0)
		{
			base.OnSdkAvailable (p0);
			this.isAvailable = true;
		}

		/// <summary>
		/// Ignores responses unless SkuDetails left a callback. Each item becomes an InappItem,
		/// with Entitled items typed "inapp" and all others "subs". The callback runs once and is
		/// then cleared.
		/// </summary>
		public override void OnItemDataResponse (ItemDataResponse p0)
		{
			if(nextItemResponseAction == null){
				return;
			}

			base.OnItemDataResponse (p0);

			List<InappItem> items = new List<InappItem> ();

			foreach(var rec in p0.ItemData){

				Item item = rec.Value;
				InappItem newItem = new InappItem ();
				newItem.ProductId = item.Sku;
				newItem.Title = item.Title;
				newItem.Description = item.Description;
				newItem.Price = item.Price;
				newItem.Type = item.GetItemType() == Item.ItemType.Entitled ? "inapp" : "subs";
				items.Add (newItem);
			}
			nextItemResponseAction (items);
			this.nextItemResponseAction = null;
		}

		public override void OnPurchaseResponse(PurchaseResponse p0)
		{
			base.OnPurchaseResponse (p0);

			DisplayProgress(false);

			// Without a purchase store the response is dropped: the SKU is cleared and no event or
			// callback runs.
			if(userPurchases == null)
			{
				this.currentPurchaseSKU = null;
				return;
			}

			var status = p0.GetPurchaseRequestStatus();

			if (status == PurchaseResponse.PurchaseRequestStatus.Successful) {

				Purchase purchase = new Purchase(); 
				purchase.OrderId = p0.RequestId;
				purchase.ProductId = p0.Receipt.Sku;
				purchase.PurchaseState = 1;
				purchase.PurchaseToken = p0.Receipt.PurchaseToken;
				this.userPurchases.Add(p0.Receipt.Sku, true);

				if (onPurchaseSuccess != null) {
					onPurchaseSuccess (this, purchase);
				}

			} else if (status == PurchaseResponse.PurchaseRequestStatus.AlreadyEntitled) {
				Purchase purchase = new Purchase (); 
				purchase.OrderId = p0.RequestId;
				purchase.ProductId = this.currentPurchaseSKU;
				purchase.PurchaseState = 1;

				userPurchases.Add (this.currentPurchaseSKU, true);

				if (onPurchaseSuccess != null) {
					onPurchaseSuccess (this, purchase);
				}
			} else 
			if (onPurchaseFailed != null) {
				onPurchaseFailed (this, EventArgs.Empty);
			}

			if(nextPurchaseResponseAction != null){
				// The callback gets true for Successful or AlreadyEntitled and false for any other
				// status.
				nextPurchaseResponseAction (status == PurchaseResponse.PurchaseRequestStatus.AlreadyEntitled || status == PurchaseResponse.PurchaseRequestStatus.Successful);
			}
			this.currentPurchaseSKU = null;
			this.nextItemResponseAction = null;
		}

		public void OnStart()
		{
			PurchasingManager.RegisterObserver (this);
			currentUserId = PurchasingManager.InitiateGetUserIdRequest ();
			SetPreferencesForCurrentUser ();
		}

		/// <summary>
		/// Like SkuDetails, returns at once when unavailable, with no progress dialog and no
		/// callback.
		/// </summary>
		public void Buy(string sku, Action<bool> callback)
		{
			if(!CheckAvailability()){
				return;
			}

			DisplayProgress (true);

			this.currentPurchaseSKU = sku;
			this.nextPurchaseResponseAction = callback;
			this.nextPurchaseRequestId = PurchasingManager.InitiatePurchaseRequest (sku);
		}

		public List<string> PurchasedItems ()
		{
			return userPurchases.Keys();
		}

		public void SkuDetails(List<string> skuList, Action<IList<InappItem>> callback)
		{
			if(!CheckAvailability()){
				return;
			}

			this.nextItemResponseAction = callback;
			PurchasingManager.InitiateItemDataRequest (skuList);
		}

		protected bool CheckAvailability()
		{
			if (isAvailable) {
				return true;
			}

			return false;
		}

		protected void ShowMessage(string message, string buttonText)
		{
			activity.RunOnUiThread (() =>
				{
					new AlertDialog.Builder (activity).SetMessage (message)
						.SetNeutralButton (buttonText, delegate(object sender, Android.Content.DialogClickEventArgs e){
							((Dialog)sender).Dismiss();
						})
						.SetCancelable(true)
						.Show();
				});
		}

		/// <summary>
		/// A missing activity or user id disables purchasing. Otherwise purchases load from a file
		/// named after the user id, so each user keeps separate records.
		/// </summary>
		void SetPreferencesForCurrentUser ()
		{
			if (activity == null || currentUserId == null) {
				this.isAvailable = false;
				this.userPurchases = null;
				return;
			}

			this.isAvailable = true;
			this.userPurchases = new PersistentDictionary<string, bool> (currentUserId + "AmazonPurchases");
		}

		/// <summary>
		/// The flag keeps repeated calls from showing or hiding the dialog twice, and both dialog
		/// calls are posted to the UI thread.
		/// </summary>
		protected void DisplayProgress (bool visible)
		{
			if (visible && !isProgressVisible) {
			
				isProgressVisible = true;
				activity.RunOnUiThread (() => progressDialog.Show ());

			} else if (!visible && isProgressVisible) {
			
				isProgressVisible = false;
				activity.RunOnUiThread (() => progressDialog.Hide ());
			}
		}
	}
}
