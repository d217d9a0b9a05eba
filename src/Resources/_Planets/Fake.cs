using UnityEngine;

/// <summary>
/// A point that other bodies circle (Pluto and Charon's barycentre): an orbit line and no surface.
/// </summary>
public static class FakePrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("_Planets/Fake", () =>
		{
			var root = new GameObject("Fake");
			root.AddComponent<Planet>().MeshLods = new Mesh[0];
			PrefabParts.Child(root, "Line").AddComponent<GLLine>();
			return root;
		});
	}
}
