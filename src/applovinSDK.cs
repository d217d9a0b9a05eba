/*
 * ApplovinSDK exposes one SDK key string as a static read-only field.
 */
using UnityEngine;

public static class ApplovinSDK
{
	public static readonly string applovinSDK = "YOUR_APPLOVIN_SDK_KEY";
}
