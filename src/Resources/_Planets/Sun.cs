using UnityEngine;

/// <summary>
/// The Sun, also the form of the two star bodies: a round body whose prominences hang on
/// "Tilt/Protos", on the unit sphere.
/// </summary>
public static class SunPrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("_Planets/Sun", () =>
		{
			Planet sun = BasePlanetPrefab.Build("Sun", true);
			sun.HasProtos = true;
			sun.protosTransform = PrefabParts.Child(BasePlanetPrefab.Tilt(sun), "Protos").transform;
			return sun.gameObject;
		});
	}
}
