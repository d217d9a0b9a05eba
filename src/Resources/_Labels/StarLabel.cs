using UnityEngine;

/// <summary>
/// One star label, in the star label camera's pixels: the pointer "StarLabelLines" at the star and
/// the name "StarLabelText" under it.
/// </summary>
public static class StarLabelPrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("_Labels/StarLabel", () =>
		{
			var root = new GameObject("StarLabel");
			root.AddComponent<StarLabel>();
			PrefabParts.Text(PrefabParts.Child(root, "StarLabelText"), 32, 5f);
			var lines = PrefabParts.Child(root, "StarLabelLines");
			var sprite = lines.AddComponent<ConstSprite>();
			sprite.material = PrefabParts.Renderer(lines, "Unlit/Transparent").sharedMaterial;
			sprite.uv_width = sprite.uv_height = 32;
			sprite.xy_width = 16f;
			return root;
		});
	}
}
