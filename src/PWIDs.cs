/*
 * PWIDs exposes two static read-only strings: a pushwooshID and a GCM sender id.
 */
using UnityEngine;

public static class PWIDs
{
	public static readonly string pushwooshID = "YOUR_PUSHWOOSH_APP_ID";
	public static readonly string pushwooshGCM = "YOUR_GCM_SENDER_ID";
}
