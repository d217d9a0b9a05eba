/*
 * Combines several IInterstitialAd sources into one, tried in list order. LoadAd requests each
 * source that is idle and not flagged, Show plays the first loaded one, and Refresh rebuilds the
 * flagged ones. A source is flagged when it fails to load or is shown, which keeps it out of
 * LoadAd until the next Refresh. Child events are logged and re-raised with the child, not the
 * waterfall, as sender.
 */
using System;
using System.Linq;

using System.Collections.Generic;
using UnityEngine;

namespace Evrerel.Service
{
    public class InterstitialWaterfall : IInterstitialAd
    {
        readonly List<IInterstitialAd> ads;

        /// <summary>
        /// Per-source flag: set after a failed load or a show, cleared by Refresh.
        /// </summary>
        Dictionary<IInterstitialAd, bool> fails;

        public InterstitialWaterfall(IEnumerable<IInterstitialAd> adsList)
        {
            ads = adsList.ToList();
            fails = new Dictionary<IInterstitialAd, bool>();

            foreach (IInterstitialAd item in ads)
            {
                // A source listed twice makes this Add throw.
                fails.Add(item, false);
            }

            ads.ForEach(x =>
            {
                x.OnAdLoaded += AdLoaded;
                x.OnAdFailedToLoad += AdFailedToLoad;
                x.OnAdOpening += AdOpening;
                x.OnAdClosed += AdClosed;
                x.OnAdLeavingApplication += AdLeavingApplication;
            });
        }

        public bool IsLoaded
        {
            get { return ads != null && ads.Any(x => x.IsLoaded); }
        }

        /// <summary>
        /// Always true; requests are tracked per source.
        /// </summary>
        public bool IsRequested
        {
            get { return true; }
        }

        public string AdUnit
        {
            // No single unit here; OnShowAd reports the unit actually shown.
            get { return null; }
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<InterstitialAdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        /// <summary>
        /// Raised after a show with the shown source's AdUnit.
        /// </summary>
        public event Action<string> OnShowAd;

        /// <summary>
        /// Destroys every source; the handlers attached in the constructor stay subscribed.
        /// </summary>
        public void Destroy()
        {
            if (ads != null)
            {
                ads.ForEach(x => { x.Destroy(); });
            }
        }

        public void LoadAd()
        {
            if (ads == null)
            {
                return;
            }

            // Example: with A loaded, B flagged and C idle, only C is requested; a pending request
            // is never repeated.
            var notLoaded = ads.Where(x => !fails[x] && !x.IsLoaded && !x.IsRequested).ToList();

            Debug.Log("ADS: loading " + notLoaded.Count + " ads");

            notLoaded.ForEach(x =>
            {
                x.LoadAd();
            });
        }

        public void Show()
        {
            if (ads == null)
            {
                return;
            }

            // List order is the priority: the earliest loaded source wins even if a later one is
            // also loaded.
            var shouldBeShown = ads.FirstOrDefault(x => x.IsLoaded);
            if (shouldBeShown != null)
            {
                Debug.Log("ADS: Ad " + shouldBeShown.GetType() + " " + shouldBeShown.AdUnit + " showing.");
                shouldBeShown.Show();
                // Flagging the shown source makes the next Refresh rebuild it before it is loaded
                // again.
                fails[shouldBeShown] = true;
                if (OnShowAd != null)
                {
                    OnShowAd(shouldBeShown.AdUnit);
                }
            }
        }

        public void AdFailedToLoad(object sender, InterstitialAdFailedToLoadEventArgs args)
        {
            Debug.Log(string.Format("ADS: Ad {0} {1} failed to load. Message: [{2}]", (sender as IInterstitialAd).GetType(), (sender as IInterstitialAd).AdUnit, args.Message));

            var ad = sender as IInterstitialAd;

            if (ads == null || ad == null)
            {
                return;
            }

            // Failures from objects not in this waterfall are neither flagged nor forwarded.
            if (fails.ContainsKey(ad))
            {
                fails[ad] = true;
                if (OnAdFailedToLoad != null) OnAdFailedToLoad(sender, args);
            }
        }

        public void AdLoaded(object sender, EventArgs args)
        {
            Debug.Log("ADS: Ad " + (sender as IInterstitialAd).GetType() + " " + (sender as IInterstitialAd).AdUnit + " loaded.");
            if (OnAdLoaded != null)
            {
                OnAdLoaded(sender, args);
            }
        }

        public void AdClosed(object sender, EventArgs args)
        {
            Debug.Log("ADS: Ad " + (sender as IInterstitialAd).GetType() + " " + (sender as IInterstitialAd).AdUnit + " closed.");
            if (OnAdClosed != null)
            {
                OnAdClosed(sender, args);
            }
        }

        public void AdOpening(object sender, EventArgs args)
        {
            Debug.Log("ADS: Ad " + (sender as IInterstitialAd).GetType() + " " + (sender as IInterstitialAd).AdUnit + " opening.");
            if (OnAdOpening != null)
            {
                OnAdOpening(sender, args);
            }
        }

        public void AdLeavingApplication(object sender, EventArgs args)
        {
            Debug.Log("ADS: Ad " + (sender as IInterstitialAd).GetType() + " " + (sender as IInterstitialAd).AdUnit + " leaving app.");
            if (OnAdLeavingApplication != null)
            {
                OnAdLeavingApplication(sender, args);
            }
        }

        public void Refresh()
        {
            Debug.Log("ADS: refreshing ads");

            // Only flagged sources are rebuilt; loaded and pending ones keep their state.
            var failed = ads.Where(x => fails[x]).ToList();
            failed.ForEach(x => {
                x.Refresh();
                fails[x] = false;
            });
        }
    }
}
