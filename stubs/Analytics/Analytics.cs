// Stand-in for the app's analytics service (the maker's Evrerel.Analytics door): it logs each event and screen it is given.
using UnityEngine;

namespace Evrerel
{
	public static class Analytics
	{
		public static void LogEvent(string category, string action, string label = null, bool immediately = false)
		{
			Debug.Log("Analytics stand-in: event " + category + " / " + action + (label != null ? " / " + label : ""));
		}

		public static void LogScreen(string screen)
		{
			Debug.Log("Analytics stand-in: screen " + screen);
		}
	}
}
