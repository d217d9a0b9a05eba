// Stand-in for the Google Mobile Ads plug-in's AdRequest and its builder: a request carries nothing here.
namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		private AdRequest()
		{
		}

		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}
}
