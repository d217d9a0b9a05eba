namespace GoogleMobileAds.Api
{
    using System;

    /// <summary>
    /// Custom native event arguments.
    /// </summary>
    public class CustomNativeEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the ad instance passed to handlers of this event.
        /// </summary>
        public CustomNativeTemplateAd nativeAd { get; set; }
    }
}
