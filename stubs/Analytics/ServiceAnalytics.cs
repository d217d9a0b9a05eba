// Stand-in for the ads analytics service (the maker's Evrerel.Service.Analytics door): it logs each event it is given.
using UnityEngine;

namespace Evrerel.Service
{
	public static class Analytics
	{
		public static void LogEvent(string category, string action, bool immediately)
		{
			Debug.Log("Ads analytics stand-in: event " + category + " / " + action);
		}

		public static void LogEvent(string category, string action, string label, bool immediately)
		{
			Debug.Log("Ads analytics stand-in: event " + category + " / " + action + " / " + label);
		}
	}
}
