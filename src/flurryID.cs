/*
 * FlurryID exposes one API key string as a static read-only field.
 */
using UnityEngine;

public static class FlurryID
{
	public static readonly string flurryID = "YOUR_FLURRY_API_KEY";
}
