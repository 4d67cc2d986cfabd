using System;

using Artificial.Everywhere;
using Com.Amazon.Device.Ads;


namespace DoP.Helpers
{
    /// <summary>
    /// Passes on only whether an ad loaded. The AdLayout, the ad properties and the error are not
    /// forwarded.
    /// </summary>
    class AmazonAdListener : Java.Lang.Object, IAdListener
    {
        #region Events

        /// <summary>
        /// Raised when an ad has loaded or failed to load.
        /// </summary>
        protected event AmazonAdsDelegate onAdStatusChanged;

        /// <summary>
        /// Raised when an ad has loaded or failed to load.
        /// </summary>
        public event AmazonAdsDelegate OnAdStatusChanged
        {
            add { onAdStatusChanged += value; }
            remove { onAdStatusChanged -= value; }
        }

        #endregion

        #region Events
        /// <summary>
        /// Raised when an expanded mobile ad has been collapsed.
        /// </summary>
        public void OnAdCollapsed(AdLayout p0)
        {
        }
        /// <summary>
        /// Raised when mobile ad has expanded to the user, with a full screen 
        /// view of the ad that can be interacted with. For eg.. playing a video.
        /// </summary>
        public void OnAdExpanded(AdLayout p0)
        {
        }
        /// <summary>
        /// Raised when a mobile ad fails to load due to fetch and network conditions.
        /// </summary>
        public void OnAdFailedToLoad(AdLayout p0, AdError p1)
        {
            if (onAdStatusChanged != null)
            {
                // Failure is reported as false, and the AdError details are dropped.
                onAdStatusChanged(false);
            }
        }
        /// <summary>
        /// Raised when a new mobile ad e.g. image or video ad has been successfully loaded.
        /// </summary>
        public void OnAdLoaded(AdLayout p0, AdProperties p1)
        {
            if (onAdStatusChanged != null)
            {
                // Success is reported as true.
                onAdStatusChanged(true);
            }
        }
        #endregion
    }
}
