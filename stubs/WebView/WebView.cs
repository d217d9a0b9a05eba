// Stand-in for the platform web view (the maker's WebView door): it logs the pages it is asked to show.
using UnityEngine;

namespace Evrerel.Interface
{
	public class WebView : Control
	{
		public void Init()
		{
			Debug.Log("Web view stand-in: created");
		}

		public void LoadURL(string url)
		{
			Debug.Log("Web view stand-in: load " + url);
		}

		bool shown;

		public void SetVisibility(bool visible)
		{
			if (visible != shown)
			{
				shown = visible;
				Debug.Log("Web view stand-in: " + (visible ? "shown" : "hidden"));
			}
		}
	}
}
