// Stand-in for the Google Mobile Ads plug-in's InterstitialAd: the ad network answers no fill, unless a test gives one.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	/// <summary>
	/// One interstitial unit. LoadAd raises OnAdFailedToLoad ("No fill"); with TestFill set it raises
	/// OnAdLoaded, and Show then raises OnAdOpening, and OnAdClosed on the next frame, as the user
	/// closes a real ad after Show has returned. An ad is shown once.
	/// </summary>
	public class InterstitialAd
	{
		/// <summary>Set only by a test: the network then fills every request.</summary>
		public static bool TestFill;

		private readonly string adUnitId;
		private bool loaded;

		public InterstitialAd(string adUnitId)
		{
			this.adUnitId = adUnitId;
		}

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public void LoadAd(AdRequest request)
		{
			Debug.Log("Ads stand-in: load asked for unit " + adUnitId);
			if (!TestFill)
			{
				Debug.Log("Ads stand-in: no fill for unit " + adUnitId);
				if (OnAdFailedToLoad != null)
				{
					OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill" });
				}
				return;
			}
			loaded = true;
			Debug.Log("Ads stand-in: unit " + adUnitId + " loaded (fill given by a test)");
			if (OnAdLoaded != null)
			{
				OnAdLoaded(this, EventArgs.Empty);
			}
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		public void Show()
		{
			Debug.Log("Ads stand-in: show asked for unit " + adUnitId + (loaded ? "" : ", nothing loaded"));
			if (!loaded)
			{
				return;
			}
			loaded = false;
			if (OnAdOpening != null)
			{
				OnAdOpening(this, EventArgs.Empty);
			}
			Debug.Log("Ads stand-in: unit " + adUnitId + " shown, closing on the next frame");
			new GameObject("InterstitialAd stand-in").AddComponent<Closer>().ad = this;
		}

		private class Closer : MonoBehaviour
		{
			public InterstitialAd ad;

			private void Update()
			{
				Destroy(gameObject);
				Debug.Log("Ads stand-in: unit " + ad.adUnitId + " closed");
				if (ad.OnAdClosed != null)
				{
					ad.OnAdClosed(ad, EventArgs.Empty);
				}
			}
		}

		public void Destroy()
		{
			Debug.Log("Ads stand-in: unit " + adUnitId + " destroyed");
			loaded = false;
		}
	}
}
