// Stand-in for the AppLovin mediation adapter of the Google Mobile Ads plug-in.
using UnityEngine;

namespace GoogleMobileAds.Api.Mediation.AppLovin
{
	public static class AppLovin
	{
		public static void Initialize()
		{
			Debug.Log("Ads stand-in: AppLovin mediation initialize asked");
		}
	}
}
