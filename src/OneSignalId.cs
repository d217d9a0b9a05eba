/*
 * OneSignalId exposes one app id string as a static read-only field.
 */
using UnityEngine;

public static class OneSignalId
{
	public static readonly string oneSignalAppId = "YOUR_ONESIGNAL_APP_ID";
}
