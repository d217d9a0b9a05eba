/*
 * Adapts a Google Mobile Ads InterstitialAd to IInterstitialAd. The wrapper owns one native ad at
 * a time, forwards load, show and destroy to it, and re-raises each native event with itself as
 * sender. IsRequested is true from LoadAd until Refresh builds a new native ad, which lets a
 * waterfall tell idle ads from pending ones.
 */
using System;
using GoogleMobileAds.Api;

namespace Evrerel.Service
{
    public class GoogleInterstitialAd : IInterstitialAd
    {
        private InterstitialAd ad;
        private bool isRequested;

        public GoogleInterstitialAd(string adUnit)
        {
            AdUnit = adUnit;
            // The native ad exists from construction, so ad is non-null from here on.
            Create();
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<InterstitialAdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public bool IsLoaded
        {
            get { return ad != null && ad.IsLoaded(); }
        }

        public bool IsRequested
        {
            // Reset to false by each Create, so a refreshed ad can be requested again.
            get { return ad != null && isRequested; }
        }

        public string AdUnit
        {
            get;
            private set;
        }

        /// <summary>
        /// Builds a fresh native ad with its handlers. The old instance is destroyed first, so it
        /// fires no more events.
        /// </summary>
        private void Create()
        {
            if (ad != null)
            {
                ad.Destroy();
            }
            isRequested = false;
            ad = new InterstitialAd(AdUnit);
            ad.OnAdClosed += AdClosed;
            ad.OnAdFailedToLoad += AdFailedToLoad;
            ad.OnAdOpening += AdOpening;
            ad.OnAdLoaded += AdLoaded;
            ad.OnAdLeavingApplication += AdLeavingApplication;
        }

        public void Destroy()
        {
            if (ad != null)
            {
                ad.Destroy();
            }
        }

        public void LoadAd()
        {
            if (ad != null)
            {
                isRequested = true;
                // Each call sends a new default request built with AdRequest.Builder.
                ad.LoadAd(new AdRequest.Builder().Build());
            }
        }

        public void Show()
        {
            if (ad != null)
            {
                ad.Show();
            }
        }

        /// <summary>
        /// Replaces the native ad, dropping any loaded or shown one; subscribers stay attached
        /// because they hang on this wrapper, not on the native ad.
        /// </summary>
        public void Refresh()
        {
            Create();
        }

        /// <summary>
        /// Converts the SDK's failure args into InterstitialAdFailedToLoadEventArgs carrying only
        /// the message; the other handlers forward with empty EventArgs.
        /// </summary>
        public void AdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            if (OnAdFailedToLoad != null)
            {
                OnAdFailedToLoad(this, new InterstitialAdFailedToLoadEventArgs(args.Message));
            }
        }

        public void AdLoaded(object sender, EventArgs args)
        {
            if (OnAdLoaded != null)
            {
                OnAdLoaded(this, new EventArgs());
            }
        }

        public void AdClosed(object sender, EventArgs args)
        {
            if (OnAdClosed != null)
            {
                OnAdClosed(this, new EventArgs());
            }
        }

        public void AdOpening(object sender, EventArgs args)
        {
            if (OnAdOpening != null)
            {
                OnAdOpening(this, new EventArgs());
            }
        }

        public void AdLeavingApplication(object sender, EventArgs args)
        {
            if (OnAdLeavingApplication != null)
            {
                OnAdLeavingApplication(this, new EventArgs());
            }
        }

    }
}
