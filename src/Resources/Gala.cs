using UnityEngine;

/// <summary>
/// The sky box of the Milky Way seen from the Sun: six faces whose tint GalaxyModel fades.
/// </summary>
public static class GalaPrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("Gala", () =>
		{
			var root = new GameObject("Gala");
			foreach (string face in new[] { "Front", "Back", "Left", "Right", "Up", "Down" })
				PrefabParts.Renderer(PrefabParts.Child(root, face), "Unlit/Texture");
			return root;
		});
	}
}
