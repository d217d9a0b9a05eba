/*
 * CheckFullScreen has an empty body, so calling it does nothing.
 */
using UnityEngine;

public static class FullScreen
{
	public static void CheckFullScreen()
	{
	}
}
