namespace DoP.Helpers
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Threading;
	
	using Microsoft.Xna.Framework;
	using Android.Views;
	using Android.Graphics;
	
	using Com.Google.Ads;
	using Com.Amazon.Device.Ads;
	using Android.Widget;

	
	public delegate void AdSizeChanged(View view);
	public delegate void AmazonAdsDelegate(bool hasLoaded);
	
	/// <summary>
	/// Displays the various advertisement we must include within Dream of Pixels.
	/// We've got our own advertisement at the top of the screen, but due to the adverse
	/// complications with Amazon Devices, we've got to consider what moment should we hide
	/// or display either advertisement.
	/// </summary>
	public class AdHelper : GameComponent
	{
		#region Enums
		protected enum AdProvider
		{
			None = 0, // Init state and fallback
			Amazon,
			Admob,
		}
		#endregion
		#region Constant
		/// <summary>
		/// After 45 seconds on a fallback provider, Update switches back to the top-priority one,
		/// which requests a new ad from it.
		/// </summary>
		protected static float maxInactiveTime = 45.0f; // Seconds
		/// <summary>
		/// Seconds between provider switches in TestAds.
		/// </summary>
		private static float testingTime = 15;
		#endregion
		#region Members
		protected AdView admobAdView;
		protected AdLayout amazonAdView;
		
		protected Android.Views.View currentAdView;
		// Cache to avoid recreating the Listener and constant checking.
		private AmazonAdListener amazonListener;
	
		/// <summary>
		/// Starts at None so the first ChangeAdProvider call in the constructor is not skipped as a
		/// no-op.
		/// </summary>
		protected AdProvider currentProvider;
		/// <summary>
		/// Lower index means more preferred; None is kept last as the final fallback.
		/// </summary>
		protected List<AdProvider> adPriority;
		private AdSizeChanged sizeChanged;
		public event AdSizeChanged OnSizeChanged
		{
			add { onSizeChanged += value; }
			remove { onSizeChanged -= value; }
		}
		/// <summary>
		/// Adds and removes through a compare-and-swap loop, so concurrent subscribers are not
		/// lost; the loop retries until no other thread replaced the delegate in between.
		/// </summary>
		protected event AdSizeChanged onSizeChanged
		{
			add {
				AdSizeChanged original;
				AdSizeChanged compare;
				do 
				{
					original = sizeChanged;
					compare = (AdSizeChanged) Delegate.Combine(original, value);
				} while (Interlocked.CompareExchange(ref sizeChanged, compare, original) != original);
			}
			remove {
				AdSizeChanged original;
				AdSizeChanged compare;
				do 
				{
					original = sizeChanged;
					compare = (AdSizeChanged) Delegate.Remove(original, value);
				} while (Interlocked.CompareExchange(ref sizeChanged, compare, original) != original);			
			}
		}
		
		// Workaround to avoid logical statements, storing the last known width and height.
		// This way we can assume that if it changes, it's on purpose.
		protected int adWidth, adHeight;
		
		protected System.Timers.Timer timer;
		protected bool visible;
		protected float inactiveTime;
		#endregion

		
		/// <summary>
		/// The constructor builds both banner views, pins them to the top of the parent layout, and
		/// then activates the first provider in the priority list.
		/// </summary>
		public AdHelper( Game g, string admobPublisher ) : base( g )
		{
			admobAdView = new AdView(Game.Activity, Com.Google.Ads.AdSize.SmartBanner, admobPublisher);
			admobAdView.AdActivated += OnAdmobStatusSuccess;
			admobAdView.AdDeactivated += OnAdmobStatusFailed;
		
			amazonAdView = new AdLayout(Game.Activity, Com.Amazon.Device.Ads.AdSize.SizeAuto);	
			amazonListener = new AmazonAdListener();	
			amazonAdView.SetListener(amazonListener);
			amazonListener.OnAdStatusChanged += OnAmazonStatusChanged;

			
			// Both views share this one LayoutParams instance, which is possible because only one
			// of them is attached at a time.
			RelativeLayout.LayoutParams layout = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);
			layout.AddRule(LayoutRules.AlignParentTop);
			admobAdView.LayoutParameters = layout;
			amazonAdView.LayoutParameters = layout;
				
			
			adPriority = new List<AdProvider>();	
			
			// Initialize our preferred providers.			
			adPriority.Add(AdProvider.Admob);
			
			// Empty view is always supported.	
			adPriority.Add(AdProvider.None);
			
			currentProvider = AdProvider.None;
			// Attaches the AdMob view and already sends one plain ad request.
			ChangeAdProvider(adPriority[0]);
			
			// Zeroed after the provider change, so the first Update sees a size difference and
			// notifies listeners.
			adHeight = 0;
			adWidth = 0;
			// A second, immediate request with no test device and no emulator flag.
			RequestNewAd(null, false);
		}
		
		/// <summary>
		/// Provides the current ad view only if it is visible to our eyes.
		/// </summary>
		public View AdView
		{
			get
			{
				// Returns null both with no provider and with a hidden view, so callers can treat
				// either case as having no ad space.
				if (currentAdView == null || currentAdView.Visibility != ViewStates.Visible) {
					return null;
				}
				
				return currentAdView;
			}
		}
		
		/// <summary>
		/// Notifies us to change our current view, and if it has success, to notify 
		/// others so they can adjust their GUI accordingly. 
		/// </summary>
		protected void ChangeAdProvider( AdProvider newProvider )
		{
			// Switching to the active provider does nothing, and no new ad is requested.
			if( currentProvider == newProvider ) {
				return;
			}
			
			// If there's an older view alive, remove it before continueing
			switch (currentProvider) {
				case AdProvider.Admob:
					if (admobAdView.Parent != null) {
						((IViewManager)admobAdView.Parent).RemoveView(admobAdView);
					}
					break;				
				case AdProvider.Amazon:
					if (amazonAdView.Parent != null) {
						((IViewManager)amazonAdView.Parent).RemoveView(amazonAdView);
					}
					break;
			}
			
			currentProvider = newProvider;
			// Stays null when the new provider is None, and listeners then get a null view.
			currentAdView = null;
			
			switch (currentProvider) {
				case AdProvider.Admob:
					if (admobAdView != null) {
						TalroDorActivity.Layout.AddView(admobAdView);
						currentAdView = admobAdView;
					}
				break;
				
				case AdProvider.Amazon:
					if (amazonAdView != null) {
						TalroDorActivity.Layout.AddView(amazonAdView);
						currentAdView = amazonAdView;
					}
				break;
			}
			
			// Runs after the new view is attached, so the load targets the view that is on screen.
			RequestNewAd();
			
			if (sizeChanged != null) {
				sizeChanged(currentAdView);
			}
		}
		
		/// <summary>
		/// Allows to pass an optional testID, in test mode, to supraoverride our lacks on 
		/// having onto the device the appropriate IMEI to know our device. Additionaly,
		/// we might be using the admob emulator, so we can test on Crappy Computers (TM).
		/// </summary>
		public void RequestNewAd( string testId, bool emulator )
		{
			// With None active, nothing is requested.
			switch (currentProvider) {
				case AdProvider.Admob:
					AdRequest request = new AdRequest();
					if (emulator) {
						request.AddTestDevice(AdRequest.TestEmulator);
					}
					if (testId != null) {
						request.AddTestDevice(testId);
					}
					admobAdView.LoadAd(request);
				break;
				
				case AdProvider.Amazon:
					// The Amazon path ignores the test parameters.
					RequestNewAd();
				break;
			}
		}	
				
		public void RequestNewAd()
		{
			switch (currentProvider) {
				case AdProvider.Admob:
					admobAdView.LoadAd(new AdRequest());
				break;
				
				case AdProvider.Amazon:
				amazonAdView.LoadAd(new AdTargetingOptions());
				break;
			}
		}
		
		/// <summary>
		/// Detach all ads and unattach events from this AdHelper.
		/// </summary>
		public void RemoveAdAds()
		{
			if (admobAdView != null) {
				if (admobAdView.Parent != null) {
					((IViewManager)admobAdView.Parent).RemoveView(admobAdView);
				}
				
				// The view is detached before Destroy; handlers are unhooked afterwards, but the
				// fields still hold the destroyed views.
				admobAdView.Destroy();
				admobAdView.AdActivated -= OnAdmobStatusSuccess;
				admobAdView.AdDeactivated -= OnAdmobStatusFailed;
			}
			
			if (amazonAdView != null) {
				if (amazonAdView.Parent != null) {
					((IViewManager)amazonAdView.Parent).RemoveView(amazonAdView);
				}
				
				amazonAdView.Destroy();
				amazonListener.OnAdStatusChanged -= OnAmazonStatusChanged;
			}
			
			if (sizeChanged != null) {
				// A null view tells listeners that the ad space is gone.
				sizeChanged(null);
			}
		}
		
		/// <summary>
		/// Amazon Status changed.
		/// </summary>
		/// <param name='status'>
		/// Status.
		/// </param>
		protected void OnAmazonStatusChanged(bool status)
		{
			OnStatusChanged(AdProvider.Amazon, status);
		}
		
		/// <summary>
		/// Admob Status changed.
		/// </summary>
		protected void OnAdmobStatusSuccess(object sender, EventArgs args)
		{
			OnStatusChanged(AdProvider.Admob, true);
		}
		
		protected void OnAdmobStatusFailed(object sender, EventArgs args)
		{
			OnStatusChanged(AdProvider.Admob, false);
		}

		/// <summary>
		/// When the ad has been deactivated, we switch to other provider from our priority,
		/// meanwhile, if any ad changes its state we'll switch to a preferred one.
		/// </summary>
		/// <param name='provider'>
		/// Provider.
		/// </param>
		/// <param name='status'>
		/// Status.
		/// </param>
		protected void OnStatusChanged(AdProvider provider, bool status)
		{
			// Find where are in our priority list to troll with it.
			int currentIndex = adPriority.IndexOf(currentProvider);
			int index = adPriority.IndexOf(provider);
					
			// The active provider failed, so step down one place in priority; past the end, None
			// is used.
			if (provider == currentProvider && !status) {
				AdProvider newProvider = adPriority.Count > currentIndex+1 ? adPriority[currentIndex+1] : AdProvider.None;
				ChangeAdProvider(newProvider);
			}
			else if (provider != currentProvider) {
				// We just won the loteria, thanks our status for being so self-centered!
				// Last check, the loteria provider must be preferred, else it would be silly.
				if (currentIndex > index) {
					if (status) {
						ChangeAdProvider(provider);	
					}
				}
			}
		}

		public override void Update (GameTime gameTime)
		{
			// Keeps the zero-size check below from firing a second notification in the same frame.
			bool sizeNotified = false;
			if (currentAdView != null) {
				// Detect size changes.
				if( currentAdView.Height != adHeight || currentAdView.Width != adWidth ) {
					adWidth = currentAdView.Width;
					adHeight = currentAdView.Height;
					if (sizeChanged != null) sizeChanged(currentAdView);	
					sizeNotified = true;
				}
			}
			
			if (!sizeNotified)
			{
				// No visible ad view? Then 0, 0!
				if (currentAdView == null || 
				   (currentAdView != null && currentAdView.Visibility != ViewStates.Visible) ) {
					if (adWidth != 0 || adHeight != 0) {
						adWidth = 0;
						adHeight = 0;
						if (sizeChanged != null) sizeChanged(currentAdView);
					}
				}
			}
			
			// The timer only advances while a fallback is active; with the top-priority provider
			// active, inactiveTime is left where it was.
			if (currentProvider != adPriority[0] && adPriority.Count > 1) {
				inactiveTime += (float) gameTime.ElapsedGameTime.TotalSeconds;
				if (inactiveTime > maxInactiveTime) {
					inactiveTime = 0;
					ChangeAdProvider(adPriority[0]);
				}
			}
		}
		
		private int testingDirection = 1;

		/// <summary>
		/// Cycles between the ads just to test if one of them (notably Amazon's) could
		/// be displayed. This eliminates the need of suspend and resume semantics, and
		/// creating timers on the process.
		/// </summary>
		private float elapsedTestingTime;
		private void TestAds( float elapsed )
		{
			elapsedTestingTime += elapsed;
			if (elapsedTestingTime > testingTime) {
				// Turns around at either end of the list, so providers are cycled back and forth:
				// down by failure, up by simulated success.
				if (testingDirection > 0 && 
				    adPriority.IndexOf(currentProvider)+1 >= adPriority.Count) {
					testingDirection = -1;	
				}
				else if( testingDirection < 0 && 
				    adPriority.IndexOf(currentProvider)-1 < 0) {
					testingDirection = 1;
				}
				
				if( testingDirection > 0 ) {
					OnStatusChanged(currentProvider, false);
				}
				else if( testingDirection < 0 ) {
					// A success from the provider one place above makes OnStatusChanged switch up
					// to it.
					OnStatusChanged(adPriority[adPriority.IndexOf(currentProvider)-1], true);
					RequestNewAd();
				}
				
				elapsedTestingTime = 0;
			}
		}
	}
}
