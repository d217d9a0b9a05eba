using UnityEngine;

/// <summary>
/// The short notice shown on switching the view mode or turning on red-cyan 3D; SolarSystem
/// places it 5 units before the view and writes its text.
/// </summary>
public static class StereoInfoPrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("StereoInfo", () =>
		{
			var root = new GameObject("StereoInfo");
			PrefabParts.Text(root, 32, 0.05f);
			return root;
		});
	}
}
