// Stand-in for the Google Play licence server: it always refuses, after the time a network answer takes.
using System;
using System.Collections;
using UnityEngine;

public static class LicenseServer
{
	public const int Licensed = 0x0100;
	public const int NotLicensed = 0x0231;

	/// <summary>Seconds before the answer arrives: a slow network, so the start-up and its fly-in run first.</summary>
	private const float AnswerDelay = 10f;

	public static IEnumerator Check(string packageName, Action<int> respond)
	{
		Debug.Log("Licence server stand-in: asked about " + packageName);
		yield return new WaitForSeconds(AnswerDelay);
		Debug.Log("Licence server stand-in: " + packageName + " is not licensed");
		respond(NotLicensed);
	}
}
