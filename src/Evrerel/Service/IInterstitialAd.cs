using System;

namespace Evrerel.Service
{
	/// <summary>An interstitial ad unit, or a group of them, that loads and shows.</summary>
	public interface IInterstitialAd
	{
		event EventHandler<EventArgs> OnAdLoaded;
		event EventHandler<InterstitialAdFailedToLoadEventArgs> OnAdFailedToLoad;
		event EventHandler<EventArgs> OnAdOpening;
		event EventHandler<EventArgs> OnAdClosed;
		event EventHandler<EventArgs> OnAdLeavingApplication;

		bool IsLoaded { get; }

		/// <summary>A load was asked and has not been reset by Refresh.</summary>
		bool IsRequested { get; }

		string AdUnit { get; }

		void LoadAd();

		void Show();

		/// <summary>Makes a used or failed unit ready to load again.</summary>
		void Refresh();

		void Destroy();
	}
}
