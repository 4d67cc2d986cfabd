using System;
using Android.Views;

using Artificial.Everywhere;
using Com.Chartboost.Sdk;

namespace DoP.Helpers
{
    /// <summary>
    /// Receives Chartboost delegate callbacks. It derives from Java.Lang.Object so the Java SDK can
    /// hold it as an interface implementation.
    /// </summary>
    public class ChartboostHelper : Java.Lang.Object, IChartboostDelegate
    {
        #region Constructors

        protected static ChartboostHelper instance;
        /// <summary>
        /// Every new instance registers itself as the shared delegate and replaces any earlier one,
        /// so use Instance instead of constructing directly.
        /// </summary>
        public ChartboostHelper()
        {
            Chartboost.SharedChartboost().Delegate = this;
        }

        #endregion

        #region Properties
        public static ChartboostHelper Instance
        {
            get
            {
                // Created and registered on first access.
                if (instance == null)
                {
                    instance = new ChartboostHelper();
                }
                return instance;
            }
        }
        #endregion

        #region Events
        
        /// <summary>
        /// Raised when an interstitial is requested and the request fails.
        /// </summary>
        protected event InterstitialDelegate onLoadFail;

        /// <summary>
        /// Raised when an interstitial is requested and the request fails.
        /// </summary>
        public event InterstitialDelegate OnLoadFail
        {
            add { onLoadFail += value; }
            remove { onLoadFail -= value; }
        }

        #endregion

        #region Methods


        /// <summary>
        /// Raised when an interstitial has successfully loaded.
        /// </summary>
        public void DidCacheInterstitial(string p0)
        {

        }
        /// <summary>
        /// Raised when a "More Apps" page has successfully loaded.
        /// </summary>
        public void DidCacheMoreApps()
        {
        }

        /// <summary>
        /// Raised when a user initiates an action from an interstitial that they may leave the app
        /// e.g. When a user taps a button on an interstitial.
        /// </summary>
        public void DidClickInterstitial(string p0)
        {

        }

        /// <summary>
        /// Raised when a user initiates an action from a "More Apps" page that they may leave the app
        /// e.g. When a user taps a button on a "More Apps" page.
        /// </summary>
        public void DidClickMoreApps()
        {
        }

        /// <summary>
        /// Raised when visible content has been replaced with another interstitial or "More Apps" page.
        /// </summary>
        public void DidCloseInterstitial(string p0)
        {

        }
        /// <summary>
        /// Raised when visible content has been replaced with another interstitial or "More Apps" page.
        /// </summary>
        public void DidCloseMoreApps()
        {

        }
        /// <summary>
        /// Raised when an interstitial has been dismissed from view to return the user to the app.
        /// </summary>
        public void DidDismissInterstitial(string p0)
        {

        }

        /// <summary>
        /// Raised when a "More Apps" page has been dismissed from view to return the user to the app.
        /// </summary>
        public void DidDismissMoreApps()
        {
        }

        /// <summary>
        /// Raised when an interstitial has failed to load.
        /// </summary>
        /// <param name="location">The location of the interstitial.</param>
        public void DidFailToLoadInterstitial(string location)
        {
            // Failed interstitial loads are the only callback forwarded. Subscribers receive the
            // location, and the null check covers having no subscribers.
            if(onLoadFail != null)
            {
                onLoadFail(location);
            }
        }

        /// <summary>
        /// Raised when a "More Apps" page has failed to load()
        /// </summary>
        public void DidFailToLoadMoreApps()
        {
        }

        /// <summary>
        /// Raised when an interstitial has actually did show.
        /// </summary>
        public void DidShowInterstitial(string p0)
        {

        }

        /// <summary>
        /// Raised when a "More Apps" page has actually did show.
        /// </summary>
        public void DidShowMoreApps()
        {
        }

        /// <summary>
        /// Interstitials are always displayed when the SDK offers them.
        /// </summary>
        public bool ShouldDisplayInterstitial(string p0)
        {
            return true;
        }

        /// <summary>
        /// The loading view is always shown while a More Apps page loads.
        /// </summary>
        public bool ShouldDisplayLoadingViewForMoreApps()
        {
            return true;
        }
        public bool ShouldDisplayMoreApps()
        {
            return true;
        }

        /// <summary>
        /// Return whether or not to allow a request. If this function returns true, the request will occur. Otherwise, the request will be suppressed
        /// 
        /// This function is an optional delegate and is included if you wish to intercept when an ad should be requested. This delegate method is not to be confused with 
        /// ShouldDisplayInterstitial, which allows you to intercept the click when an ad is actually going to be shown. In this function, you could check to see if there is
        /// enough time between displays to initiate a request, or some other constraints that you could impose.
        /// </summary>
        public bool ShouldRequestInterstitial(string p0)
        {
            // Requests are never suppressed, so any pacing has to happen before a request is made.
            return true;
        }

        /// <summary>
        /// Use this function to return true / false to allow interstitials on the first session of the app (true = allow, false = disallow)
        /// </summary>
        public bool ShouldRequestInterstitialsInFirstSession()
        {
            // Interstitials are also allowed in the app's first session.
            return true;
        }

        /// <summary>
        /// Return whether or not to allow a "More Apps" request. If this function returns true, the request will occur. Otherwise, the "More Apps" request will be suppressed
        /// 
        /// This function is an optional delegate and is included if you wish to intercept when a "More Apps" request should be made. This delegate method is not to be confused with 
        /// ShouldDisplayMoreApps, which allows you to intercept the click when an "More Apps" page is actually going to be shown
        /// </summary>
        public bool ShouldRequestMoreApps()
        {
            // More Apps requests are never suppressed either.
            return true;
        }
        #endregion
    }
}
