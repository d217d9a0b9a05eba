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
	}
}
