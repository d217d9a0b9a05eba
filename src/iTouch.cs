/*
 * A MonoBehaviour exposing a static ResetTouch entry point.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class iTouch : MonoBehaviour {

	public static void ResetTouch () {
	}
}
