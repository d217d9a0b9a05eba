// Stand-in for the Google Mobile Ads plug-in's CustomNativeTemplateAd, named by src/GoogleMobileAds/Api/CustomNativeEventArgs.cs; no native ads are asked for.
namespace GoogleMobileAds.Api
{
	public class CustomNativeTemplateAd
	{
	}
}
