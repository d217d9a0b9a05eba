/*
 * Inert IInterstitialAd: it stores its unit ID, never loads, shows nothing and never raises its
 * events, and every method is empty.
 */
using System;
using UnityEngine;

namespace Evrerel.Service
{
    public class UnityInterstitialAd : IInterstitialAd
    {
        /// <summary>
        /// No SDK object is created; the unit ID is only stored for AdUnit.
        /// </summary>
        public UnityInterstitialAd(string adUnit)
        {
            AdUnit = adUnit;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<InterstitialAdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public bool IsLoaded
        {
            // Always false, so InterstitialWaterfall.Show never picks it.
            get { return false; }
        }

        public bool IsRequested
        {
            // Always true, so InterstitialWaterfall.LoadAd never selects it.
            get { return true; }
        }

        public string AdUnit
        {
            get;
            private set;
        }

        public void Destroy()
        {
        }

        public void LoadAd()
        {
        }

        public void Show()
        {
        }

        public void Refresh()
        {
        }

        /// <summary>
        /// These handlers take plain EventArgs and are attached to nothing in this class.
        /// </summary>
        public void AdFailedToLoad(object sender, EventArgs args)
        {
        }

        public void AdLoaded(object sender, EventArgs args)
        {
        }

        public void AdClosed(object sender, EventArgs args)
        {
        }

        public void AdOpening(object sender, EventArgs args)
        {
        }

        public void AdLeavingApplication(object sender, EventArgs args)
        {
        }
    }
}
