using UnityEngine;

public static class Versions
{
	/// <summary>The store id of this build.</summary>
	public static string BundleId
	{
		get { return Application.identifier; }
	}
}
