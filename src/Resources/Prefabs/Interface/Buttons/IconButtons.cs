using Evrerel.Interface;
using UnityEngine;
using Sprite = Evrerel.Interface.Sprite;

/// <summary>
/// The round icon buttons of the main screen, 48 points square on the Interface layer: the
/// search and menu buttons (an icon in a "normal" and a "pressed" look) and the bottom label's
/// target and info buttons (one "icon" that the label sizes).
/// </summary>
public static class IconButtonPrefabs
{
	const float Size = 48;
	const float IconSize = 32;
	const float Margin = 8;

	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("Prefabs/Interface/Buttons/SearchButton", () => StateButton("SearchButton", new Vector2(Margin, 0), Vector2.zero));
		Resources.Register("Prefabs/Interface/Buttons/MenuButton", () => StateButton("MenuButton", Vector2.zero, new Vector2(Margin, 0)));
		Resources.Register("Prefabs/Interface/Buttons/TargetButton", () => IconButton("TargetButton"));
		Resources.Register("Prefabs/Interface/Buttons/InfoButton", () => IconButton("InfoButton"));
	}

	static GameObject StateButton(string name, Vector2 borderMin, Vector2 borderMax)
	{
		GameObject root = Root(name, out Button button);
		button.BorderMin = borderMin;
		button.BorderMax = borderMax;
		Icon(root, "normal");
		Icon(root, "pressed").gameObject.SetActive(false);
		return root;
	}

	static GameObject IconButton(string name)
	{
		GameObject root = Root(name, out Button button);
		Icon(root, "icon");
		return root;
	}

	static GameObject Root(string name, out Button button)
	{
		GameObject root = new GameObject(name);
		root.layer = LayerMask.NameToLayer("Interface");
		button = root.AddComponent<Button>();
		button.DesignSize = new Vector2(Size, Size);
		return root;
	}

	/// <summary>A centred icon sprite; its art is the engine's blank texture.</summary>
	public static Sprite Icon(GameObject parent, string name)
	{
		GameObject go = PrefabParts.Child(parent, name);
		go.layer = parent.layer;
		PrefabParts.Renderer(go, "Interface/Sprite").sharedMaterial.mainTexture = Resources.Load<Texture2D>("Textures/Interface/" + parent.name + "/" + name);
		Sprite sprite = go.AddComponent<Sprite>();
		sprite.DesignSize = new Vector2(IconSize, IconSize);
		sprite.uv_width = sprite.uv_height = 64;
		return sprite;
	}
}
