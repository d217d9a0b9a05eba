using System.Collections.Generic;
using System.IO;
using Evrerel.Astronomy;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class SceneTests
	{
		[Fact]
		public void TheMainSceneStartsOnEarthWithTheBodiesPlacedByDate()
		{
			Fingers.StartMain(7, () => Evrerel.Interface.SearchIndex.Instance.Clear());

			Assert.Equal("earth", SolarSystem.Instance.SelectedPlanet.name);
			Assert.False(RunApplication.IsActive());
			Assert.Null(GameObject.Find("/LoadingCamera"));
			StringWriter screen = new StringWriter();
			new Host(screen).PrintScreen();
			Assert.Contains("text \"Earth\"", screen.ToString());

			double jd = TimeMachineManager.JD;
			foreach (Planet p in new[] { SolarSystem.Instance.mars, SolarSystem.Instance.jupiter, SolarSystem.Instance.moon })
			{
				Vector3 expected = (Vector3)(p.Trajectory.GetOriginalPosition(jd) * p.LocalMultiplier * p.GlobalMultiplier);
				Assert.True(Vector3.Distance(expected, p.LastMyPosition) < 0.01f * expected.magnitude, p.name);
			}

			// The licence server refuses: the licence component turns itself off and the app quits.
			Assert.False(Player.QuitRequested);
			Fingers.Wait(5);
			Assert.False(Object.FindObjectOfType<GooglePlay>().enabled);
			Assert.True(Player.QuitRequested);
		}

		[Fact]
		public void RedCyanBuildsTheSurfaceOnceAfterABlurChangeAndDestroysTheRightEyeMaterialItReplaces()
		{
			Fingers.StartMain(7);
			Planet earth = SolarSystem.Instance.earth;
			earth.SetStereoModeAnaglyph(true);
			earth.BlurIndex = 1;
			Fingers.Wait(0.1f);
			Material left = earth.MainMaterial;
			Fingers.Wait(0.1f);
			Assert.Same(left, earth.MainMaterial);

			Material right = earth.MainMaterialRight;
			earth.SetMaterial(earth.ShaderString, false);
			Fingers.Wait(0.1f);
			Assert.False(right);
			Assert.True(earth.MainMaterialRight);
		}

		[Fact]
		public void StarLabelsHideByTheMidpointToTheSelectedStarAndBearASingleStar()
		{
			Fingers.StartMain(7);
			Planet earth = SolarSystem.Instance.earth;
			StarLabels labels = Object.Instantiate(Resources.Load<GameObject>("_Labels/StarLabels")).GetComponent<StarLabels>();
			Camera eye = new GameObject("Eye").AddComponent<Camera>();
			eye.transform.position = earth.LastPosition + Vector3.up * 10;
			Vector3 sirius = labels._starInfos[1].Position;
			eye.transform.rotation = Quaternion.LookRotation(sirius + SolarSystem.Instance.sun.LastPosition - eye.transform.position);
			// The camera is 10 from the selected body, and the Sun, the selected star, lies at the origin of
			// the star positions: Sirius hides only when the midpoint lies beyond 10 / visibilityRadius.
			labels.visibilityRadius = 1.5f * 10 / sirius.magnitude;
			// The first call finds the solar system, the second sorts the stars, the third fades them
			// with the labels fully shown, as after the camera has stood still.
			labels.UpdateFix(Mathf.Exp(20), eye, eye);
			labels.UpdateFix(Mathf.Exp(20), eye, eye);
			labels._starLabels[1].shColor = Color.white;
			labels.UpdateFix(Mathf.Exp(20), eye, eye);
			Assert.True(labels._starLabels[1].Hide > 0);

			// A list of one star, as a star file of one star gives.
			StarLabels single = Object.Instantiate(Resources.Load<GameObject>("_Labels/StarLabels")).GetComponent<StarLabels>();
			single._starInfos = new List<StarInfo> { single._starInfos[0] };
			single._starLabels = single._starLabels.GetRange(0, 1);
			for (int i = 0; i < 3; i++)
			{
				single.UpdateFix(Mathf.Exp(20), eye, eye);
			}
		}

		[Fact]
		public void AFakePlanetWithASingleGlowPlacesItBeforeTheCamera()
		{
			Player.Reset();
			Debug.unityLogger.logEnabled = false;
			Player.Boot();
			GameObject planet = new GameObject("venus");
			PlanetFake fake = planet.AddComponent<PlanetFake>();
			fake.MainCamera = new GameObject("Camera").AddComponent<Camera>();
			fake.MainCamera.transform.position = new Vector3(0, 0, -10);
			fake.Sun = new GameObject("Sun").transform;
			fake.MeshLods = new[] { new Mesh() };
			fake.SurfaceShader = Shader.Find("Surface/Planet");
			PrefabParts.Renderer(PrefabParts.Child(planet, "Surface"), "Surface/Planet");
			Transform glow = PrefabParts.Renderer(PrefabParts.Child(planet, "Glow1"), "SunGlow").transform;
			Player.Frame();
			fake.Update();
			Assert.True(glow.position.z < 0);
		}
	}
}
