using UnityEngine;

/// <summary>
/// The parts the prefab builders share. Art is the engine's blank placeholder: a new mesh and a
/// material of the named shader.
/// </summary>
public static class PrefabParts
{
	public static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	public static MeshRenderer Renderer(GameObject go, string shader)
	{
		go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
		var renderer = go.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = new Material(Shader.Find(shader));
		return renderer;
	}

	/// <summary>
	/// A text of about characterSize * fontSize / 10 units high, hanging below and centred on its
	/// origin.
	/// </summary>
	public static TextMesh Text(GameObject go, int fontSize, float characterSize)
	{
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("GUI/Text Shader"));
		var text = go.AddComponent<TextMesh>();
		text.fontSize = fontSize;
		text.characterSize = characterSize;
		text.anchor = TextAnchor.UpperCenter;
		return text;
	}
}
