/*
 * Holds static read-only Google Analytics settings: a tracking id and an IDFA flag.
 */
using UnityEngine;

public static class GoogleAnalyticsID
{
	public static readonly bool enableIDFA;
	public static readonly string id = "YOUR_GOOGLE_ANALYTICS_TRACKING_ID"; 
}
