/*
 * EvrerelAppIdentifier exposes the app id string as one static read-only field.
 */
using UnityEngine;

public static class EvrerelAppIdentifier
{
	public static readonly string appID = "solarwalklite";
}
