using UnityEngine;

/// <summary>
/// The interior cut-aways of the bodies that have an interior text: a unit sphere "&lt;Name&gt;" whose
/// outer shell material ("&lt;Name&gt;Outer") the planet's own surface replaces, the wedge
/// "&lt;Name&gt;_Outer_Sector" cut out of it, and the layers inside. Its "Default Take" clip lifts the
/// wedge out and away over 1.5 s, baring the layers.
/// </summary>
public static class DissectionPrefabs
{
	const float OpenTime = 1.5f;

	static readonly string[] Bodies = { "sun", "mercury", "venus", "earth", "moon", "mars", "jupiter", "saturn", "uranus", "neptune" };

	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		foreach (string body in Bodies)
		{
			string name = char.ToUpper(body[0]) + body.Substring(1);
			Resources.Register("PlanetSection/" + body + "/dissection", () => Build(name));
		}
	}

	static GameObject Build(string name)
	{
		GameObject root = new GameObject("dissection");
		GameObject outer = PrefabParts.Child(root, name);
		MeshRenderer shell = PrefabParts.Renderer(outer, "Surface/Planet");
		Material layers = new Material(Shader.Find("Surface/SolidNoLit")) { name = name + "Layers" };
		shell.sharedMaterial.name = name + "Outer";
		shell.sharedMaterials = new[] { shell.sharedMaterial, layers };
		GameObject sector = PrefabParts.Child(root, name + "_Outer_Sector");
		PrefabParts.Renderer(sector, "Surface/Planet");

		AnimationClip clip = new AnimationClip { name = "Default Take", legacy = true };
		string path = name + "_Outer_Sector";
		clip.SetCurve(path, typeof(Transform), "localPosition.x", AnimationCurve.EaseInOut(0, 0, OpenTime, 0.6f));
		clip.SetCurve(path, typeof(Transform), "localPosition.y", AnimationCurve.EaseInOut(0, 0, OpenTime, 0.6f));
		clip.SetCurve(path, typeof(Transform), "localScale.x", AnimationCurve.EaseInOut(0, 1, OpenTime, 0.01f));
		clip.SetCurve(path, typeof(Transform), "localScale.y", AnimationCurve.EaseInOut(0, 1, OpenTime, 0.01f));
		clip.SetCurve(path, typeof(Transform), "localScale.z", AnimationCurve.EaseInOut(0, 1, OpenTime, 0.01f));
		Animation animation = root.AddComponent<Animation>();
		animation.AddClip(clip, clip.name);
		animation.clip = clip;
		return root;
	}
}
