// Stand-in for the Google Play licence check component (outside code): it asks the licence server's stand-in and, refused, disables itself.
using UnityEngine;

/// <summary>
/// Asks the licence server once it starts. On any answer but "licensed" the component turns
/// itself off; SolarWalkUI's watchdog then quits the app.
/// </summary>
public class GooglePlay : MonoBehaviour
{
	public string PublicKey_Modulus_Base64;
	public string PublicKey_Exponent_Base64;

	private void Start()
	{
		Debug.Log("GooglePlay: checking the licence of " + Application.identifier + " with key modulus " + PublicKey_Modulus_Base64 + ", exponent " + PublicKey_Exponent_Base64);
		StartCoroutine(LicenseServer.Check(Application.identifier, OnResponse));
	}

	private void OnResponse(int responseCode)
	{
		if (responseCode == LicenseServer.Licensed)
		{
			Debug.Log("GooglePlay: licensed");
			return;
		}
		Debug.Log("GooglePlay: licence refused (response " + responseCode + "), disabling the licence component");
		enabled = false;
	}
}
