using UnityEngine;

/// <summary>
/// The comets: a round body with the coma billboard "Tilt/CometSmoke" and four emitters, coma and
/// tail for true scale and for the orrery. tailD holds ln(camera distance), tailV the size factor
/// there: the tail keeps its size on screen up to about 20,000 Earth radii away.
/// </summary>
public static class CometPrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		foreach (string name in new[] { "CometHalebopp", "CometBorrelly", "CometHalley", "CometIkeyazhang" })
			Resources.Register("_Planets/" + name, () =>
			{
				Planet comet = BasePlanetPrefab.Build(name, true);
				GameObject tilt = BasePlanetPrefab.Tilt(comet);
				PrefabParts.Renderer(PrefabParts.Child(tilt, "CometSmoke"), "CometSmoke");
				comet.smoke = PrefabParts.Child(tilt, "smoke");
				comet.tail = PrefabParts.Child(tilt, "tail");
				comet.smokeOrrery = PrefabParts.Child(tilt, "smokeOrrery");
				comet.tailOrrery = PrefabParts.Child(tilt, "tailOrrery");
				comet.pEm = comet.smoke.AddComponent<ParticleEmitter>();
				comet.pEmTail = comet.tail.AddComponent<ParticleEmitter>();
				comet.pEmOrrery = comet.smokeOrrery.AddComponent<ParticleEmitter>();
				comet.pEmTailOrrery = comet.tailOrrery.AddComponent<ParticleEmitter>();
				comet.tailD = new[] { -5f, 0f, 5f, 10f };
				comet.tailV = new[] { 0.0067f, 1f, 148f, 22026f };
				comet.tailSizeO = 0.1f;
				comet.tailVelocityO = -0.2f;
				return comet.gameObject;
			});
	}
}
