using UnityEngine;

/// <summary>The licence check: one object with the GooglePlay component.</summary>
public static class GooglePlayPrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("Prefabs/Licensing/GooglePlay", () =>
		{
			var root = new GameObject("GooglePlay");
			root.AddComponent<GooglePlay>();
			return root;
		});
	}
}
