// Stand-in for the app store (the maker's Market door): it logs the store page it is asked to open.
using UnityEngine;

public static class Market
{
	public static void OpenMarket(string appId, bool withReferrer = false, string referrerApp = null, string campaign = null)
	{
		Debug.Log("Store stand-in: open the store page of " + appId + (withReferrer ? " (from " + referrerApp + ", " + campaign + ")" : ""));
	}
}
