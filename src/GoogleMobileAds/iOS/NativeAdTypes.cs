/*
 * Holds three independent boolean flags, one for each native ad kind its fields name.
 */
namespace GoogleMobileAds.iOS
{
	public struct NativeAdTypes
	{
		public bool customTemplateAd;
		public bool appInstallAd;
		public bool contentAd;
	}
}
