using UnityEngine;
using Sprite = Evrerel.Interface.Sprite;

/// <summary>The check mark, 24 points square, at the right end of the language row in use.</summary>
public static class CurrentLanguagePrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("Prefabs/Interface/Menu/CurrentLanguage", () =>
		{
			GameObject root = new GameObject("CurrentLanguage");
			root.layer = LayerMask.NameToLayer("Interface");
			PrefabParts.Renderer(root, "Interface/Sprite").sharedMaterial.mainTexture = Resources.Load<Texture2D>("Textures/Interface/Menu/CurrentLanguage");
			Sprite mark = root.AddComponent<Sprite>();
			mark.DesignSize = new Vector2(24, 24);
			mark.uv_width = mark.uv_height = 48;
			return root;
		});
	}
}
