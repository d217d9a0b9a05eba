using UnityEngine;

/// <summary>
/// The Milky Way seen from outside: a textured disc that GalaxyModel places and fades.
/// </summary>
public static class GalaxyModelPrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("GalaxyModel", () =>
		{
			var root = new GameObject("GalaxyModel");
			PrefabParts.Renderer(root, "Unlit/Transparent");
			root.AddComponent<GalaxyModel>();
			return root;
		});
	}
}
