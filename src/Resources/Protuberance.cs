using UnityEngine;

/// <summary>
/// One solar prominence of ProtoStorage's pool: a sprite for the plain view and one for the right
/// eye in anaglyph mode (shown by Protuberance when needed). The sprite is 100 units wide, so the
/// prominence scale of 0.0005 to 0.003 makes it 5 to 30 percent of the star's radius.
/// </summary>
public static class ProtuberancePrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("Protuberance", () =>
		{
			var root = new GameObject("Protuberance");
			var proto = root.AddComponent<Protuberance>();
			proto.spMainRenderer = Sprite(root, "Main", out proto.spMain);
			proto.spAnaglyphRenderer = Sprite(root, "Anaglyph", out proto.spAnaglyph);
			proto.spAnaglyph.gameObject.SetActive(false);
			return root;
		});
	}

	static Renderer Sprite(GameObject root, string name, out ConstSprite sprite)
	{
		var go = PrefabParts.Child(root, name);
		sprite = go.AddComponent<ConstSprite>();
		sprite.material = PrefabParts.Renderer(go, "Proto").sharedMaterial;
		sprite.uv_width = sprite.uv_height = 64;
		sprite.xy_width = 100f;
		return go.GetComponent<Renderer>();
	}
}
