/*
 * Wraps an IabHelper to provide in-app billing as an IBillingProvider singleton. Initialize builds
 * the instance from an activity and a license key, OnCreate then creates the helper and starts its
 * setup, and OnIabSetupFinished records whether billing can be used. Buy keeps one pending
 * callback and launches the purchase flow with a new request code. OnIabPurchaseFinished reports
 * the result to that callback and clears it. The activity must pass its results on through
 * OnActivityResult, and failures are shown to the user as a dialog on the UI thread.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Com.Lannoto.Google.Billing;
using Microsoft.Xna.Framework;

using Newtonsoft.Json;

namespace LannoTo.Billing
{
	/// <summary>
	/// Implements the helper's listener interfaces itself, so this same object is handed to the
	/// helper as the target for setup, purchase and inventory callbacks.
	/// </summary>
	public class GoogleIAB : Java.Lang.Object, IBillingProvider, IabHelper.IOnIabSetupFinishedListener, IabHelper.IOnIabPurchaseFinishedListener, IabHelper.IQueryInventoryFinishedListener
	{
		/// <summary>
		/// Set by Initialize; Instance returns null until Initialize has run.
		/// </summary>
		protected static GoogleIAB instance;

		protected Activity activity;

		protected string googleLicenseKey;

		protected IabHelper iabHelper;

		/// <summary>
		/// Stays false until setup reports success; while it is false, Buy shows the failure dialog
		/// instead of starting a purchase.
		/// </summary>
		protected bool isAvailable;

		#region Events


		protected event EventHandler onConnected;

		protected event EventHandler onDisconnected;

		protected event EventHandler<Purchase> onPurchaseSuccess;

		protected event EventHandler onPurchaseFailed;

		#endregion


		public GoogleIAB (Activity act, string licenceKey)
		{
			googleLicenseKey = licenceKey;
			activity = act;
			progressDialog = new ProgressDialog (activity);
			progressDialog.SetMessage ("Please wait");
			progressDialog.SetProgressStyle (ProgressDialogStyle.Spinner);
			isProgressVisible = false;
			// Request codes start here and are incremented before each purchase, so the first
			// purchase uses 10001.
			nextResponseId = 10000;
		}

		public static void Initialize (Activity activity, string googleLicenceKey)
		{
			instance = new GoogleIAB (activity, googleLicenceKey);
		}

		#region IBillingProvider implementation

		public event EventHandler OnConnected {
			add { onConnected += value; }
			remove { onConnected -= value; }
		}

		public event EventHandler OnDisconnected {
			add { onDisconnected += value; }
			remove { onDisconnected -= value; }
		}

		public event EventHandler OnPurchaseFailed {
			add { onPurchaseFailed += value; }
			remove { onPurchaseFailed -= value; }
		}

		public event EventHandler<Purchase> OnPurchaseSuccess {
			add { onPurchaseSuccess += value; }
			remove { onPurchaseSuccess -= value; }
		}

		#endregion

		public static GoogleIAB Instance {
			get { return instance; }
		}

		public void OnCreate ()
		{

			// Must run after Initialize so that Buy and SkuDetails have a helper to call.
			iabHelper = new IabHelper (activity, googleLicenseKey);

			iabHelper.StartSetup (this);

		}

		public void OnIabSetupFinished (IabResult p0)
		{
			if (p0.IsSuccess) {
				isAvailable = true;
			} else {
				isAvailable = false;
			}
		}

		public bool OnActivityResult (int result, Result response, Intent data)
		{
			// True only when a helper exists and it handled the result; the Result enum is passed
			// to the helper as its int value.
			return iabHelper != null && iabHelper.HandleActivityResult (result, (int)response, data);
		}

		public void OnDestroy ()
		{
			// Any exception raised while disposing the helper is swallowed, so shutdown carries
			// on.
			try {
				if (iabHelper != null) {
					iabHelper.Dispose ();
				}
			} catch {
			}
		}

		public void SkuDetails (List<string> skuList, Action<IList<InappItem>> callback)
		{
			iabHelper.QueryInventoryAsync (true, skuList, this);
			// Only one query callback is held, so a later call replaces a pending one.
			nextQueryResponseAction = callback;
		}

		public void Buy (string sku, Action<bool> callback)
		{
			if (iabHelper != null && isAvailable) {
				try {
					nextResponseId++;
					// Only one purchase callback is held; starting a second purchase before the
					// first finishes replaces the first callback.
					nextPurchaseResponseAction = callback;
					iabHelper.LaunchPurchaseFlow (activity, sku, nextResponseId, this);
				} catch (Exception) {
					// When launching throws, the user sees the dialog and Buy does not invoke the
					// callback.
					ShowMessage (PURCHASE_FAILED_MESSAGE, "OK");
				}
			}
			else
			{
				ShowMessage (PURCHASE_FAILED_MESSAGE, "OK");
			}
		}

		public void OnIabPurchaseFinished (IabResult result, Com.Lannoto.Google.Billing.Purchase purchase)
		{
			if (nextPurchaseResponseAction != null) {
				// Response code 0 (OK) and 7 (already owned) both count as success and pass true;
				// any other code, such as 1, passes false.
				if (result.Response == BILLING_RESPONSE_RESULT_OK || result.Response == BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED) {
					nextPurchaseResponseAction (true);
				} else
					if (nextPurchaseResponseAction != null) {
						nextPurchaseResponseAction (false);
					}
			}
			// Cleared after every result, so each stored callback is invoked at most once.
			nextPurchaseResponseAction = null;


		}

		public void OnQueryInventoryFinished (IabResult p0, Inventory p1)
		{
		}

		public List<string> PurchasedItems ()
		{
			return null;
		}

		public void PurchasedItems (PurchaseType type, Action<IList<Purchase>> callback)
		{


		}

		protected void ShowMessage (string message, string buttonText)
		{
			// Posts the dialog to the UI thread; the neutral button dismisses it, and the user can
			// also cancel it.
			activity.RunOnUiThread (() => new Android.App.AlertDialog.Builder (activity)
				.SetMessage (message)
				.SetNeutralButton (buttonText, (sender, e) => {
				(sender as AlertDialog).Dismiss ();
			})
				.SetCancelable (true)
				.Show ());
		}

		private void SetPreferencesForCurrentUser ()
		{

		}

		#region Properties

		protected Action<bool> nextPurchaseResponseAction;

		protected Action<IList<InappItem>> nextQueryResponseAction;

		private const int API_VERSION = 3;
		private const string INAPP = "inapp";
		private const string SUBSCRIPTIONS = "subs";

		private const int BILLING_RESPONSE_RESULT_OK = 0;
		private const int BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED = 7;

		// Bundle response keys
		private const string BUY_INTENT = "BUY_INTENT";
		private const string DETAILS_LIST = "DETAILS_LIST";
		private const string ITEM_ID_LIST = "ITEM_ID_LIST";
		private const string RESPONSE_CODE = "RESPONSE_CODE";

		// Billing intent action
		private const string INTENT_STRING = "com.android.vending.billing.InAppBillingService.BIND";

		// Purchase result bundle keys
		private const string INAPP_PURCHASE_DATA = "INAPP_PURCHASE_DATA";
		private const string INAPP_PURCHASE_DATA_LIST = "INAPP_PURCHASE_DATA_LIST";
		private const string INAPP_DATA_SIGNATURE = "INAPP_DATA_SIGNATURE";
		protected ProgressDialog progressDialog;

		protected bool isProgressVisible;

		protected int nextResponseId;

		private const string PURCHASE_FAILED_MESSAGE = "Ooops, something went wrong, please try again later.";

		#endregion

		protected void DisplayProgress (bool visible)
		{

			// The flag changes at once, before the posted UI work runs, so repeated calls with the
			// same value post nothing more.
			if (visible && !isProgressVisible) {
				isProgressVisible = true;
				activity.RunOnUiThread (() => {
					progressDialog.Show ();

				});
			} else if (!visible && isProgressVisible) {
				isProgressVisible = false;
				activity.RunOnUiThread (() => {
					progressDialog.Hide ();
				});
			}

		}
	}

	#region IN-APP BILLING API classes

	/// <summary>
	/// Product details; the JsonProperty attributes map Newtonsoft.Json keys onto these properties.
	/// </summary>
	public class InappItem : EventArgs
	{
		public InappItem ()
		{
		}

		[JsonProperty ("productId")]
		public string ProductId { get; set; }

		[JsonProperty ("type")]
		public string Type { get; set; }

		[JsonProperty ("price")]
		public string Price { get; set; }

		[JsonProperty ("title")]
		public string Title { get; set; }

		[JsonProperty ("description")]
		public string Description { get; set; }
	}


	/// <summary>
	/// Purchase record, passed as the event data to OnPurchaseSuccess subscribers; its properties
	/// map to the named JSON keys.
	/// </summary>
	public class Purchase : EventArgs
	{
		public Purchase ()
		{
		}

		[JsonProperty ("orderId")]
		public string OrderId { get; set; }

		[JsonProperty ("packageName")]
		public string PackageName { get; set; }

		[JsonProperty ("productId")]
		public string ProductId { get; set; }

		[JsonProperty ("purchaseTime")]
		public int PurchaseTime { get; set; }

		[JsonProperty ("purchaseState")]
		public int PurchaseState { get; set; }

		[JsonProperty ("developerPayload")]
		public string DeveloperPayload { get; set; }

		[JsonProperty ("purchaseToken")]
		public string PurchaseToken { get; set; }
	}

	#endregion
}
