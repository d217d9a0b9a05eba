/*
 * Checks the loading-screen component RunApplication, which counts loading steps against a total
 * and switches off its camera when the count is reached, and checks that the star-file reader does
 * not depend on the current culture. The loader tests reset the simulated player and mute Unity
 * logging before building a scene. StartLoader goes through Host and replaces the main-scene build
 * with a counter, while the second test boots the player itself and adds the component by hand.
 * Steps are advanced through the static RunApplication.Step, so each test relies on that reset to
 * start from a clean count.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class LoaderTests
	{
		/// <summary>
		/// Number of main-scene requests made through the replaced builder. StartLoader sets it
		/// back to 0, so each test sees only its own requests.
		/// </summary>
		private static int mainLoads;

		private static Host StartLoader()
		{
			Player.Reset();
			Debug.unityLogger.logEnabled = false;
			Host host = new Host(System.IO.TextWriter.Null);
			mainLoads = 0;
			// The main scene's own steps are counted by its issue; here it only counts the requests.
			host.BuildMainScene = () => mainLoads++;
			host.Start();
			return host;
		}

		[Fact]
		public void LoaderCountsItsStepsAndRequestsTheMainSceneOnce()
		{
			Host host = StartLoader();
			// Ten frames are enough for the loader's Start and first Update. A count of 1 while
			// the loader is still active shows the main scene is requested once at the start, not
			// once per frame.
			host.Frames(10);
			Assert.Equal(1, mainLoads);
			Assert.True(RunApplication.IsActive());
			GameObject loadingCamera = GameObject.Find("/LoadingCamera");
			Assert.True(loadingCamera.activeSelf);
			// Start and the first Update made steps 1 and 2 of 5.
			RunApplication.Step();
			RunApplication.Step();
			Assert.True(RunApplication.IsActive());
			RunApplication.Step();
			// The third extra Step reaches 5 of 5, so IsActive turns false and the loading camera
			// is deactivated in the same call.
			Assert.False(RunApplication.IsActive());
			Assert.False(loadingCamera.activeSelf);
			// The component's object is removed only after one more frame, so FindObjectOfType
			// gives null only from then on.
			host.Frames(1);
			Assert.Null(Object.FindObjectOfType<RunApplication>());
		}

		[Fact]
		public void StepBeforeStartIsIgnoredAndAddedStepsExtendTheCount()
		{
			Player.Reset();
			Debug.unityLogger.logEnabled = false;
			Player.Boot();
			// The component is added without Host, so the Step call below runs before the
			// component's Start.
			RunApplication loader = new GameObject("RunApplication").AddComponent<RunApplication>();
			RunApplication.Step();
			// Two added steps raise the total from 5 to 7. Four more Steps reach 6 and leave the
			// loader active, and the fifth ends it.
			loader.AddStepsCount(2);
			Player.Frame();
			// Start: step 1 of 7; the first Update: step 2; the early Step was not counted.
			for (int i = 0; i < 4; i++)
			{
				RunApplication.Step();
			}
			Assert.True(RunApplication.IsActive());
			RunApplication.Step();
			Assert.False(RunApplication.IsActive());
			// This passes whether the loading camera is absent or only inactive.
			Assert.False(GameObject.Find("/LoadingCamera") != null && GameObject.Find("/LoadingCamera").activeSelf);
		}

		[Fact]
		public void TheStarFileReadsAlikeUnderACommaDecimalLocale()
		{
			// LoadStarInfos is private and static, so it is reached by reflection and invoked with
			// no target and no arguments.
			MethodInfo load = typeof(PlanetLoader).GetMethod("LoadStarInfos", BindingFlags.NonPublic | BindingFlags.Static);
			CultureInfo culture = CultureInfo.CurrentCulture;
			// This is a clone of the invariant culture with comma decimals and dot grouping. A
			// parse that used the current culture would read the same file into other numbers.
			var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			comma.NumberFormat.NumberDecimalSeparator = ",";
			comma.NumberFormat.NumberGroupSeparator = ".";
			try
			{
				CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
				// This is the reference read under the invariant culture. The comparison below is
				// element by element, so both lists must come out in the same order.
				var expected = (List<StarInfo>)load.Invoke(null, null);
				CultureInfo.CurrentCulture = comma;
				var stars = (List<StarInfo>)load.Invoke(null, null);
				Assert.Equal(1f, stars[0].Radius);
				Assert.Equal(expected.Select(s => (s.Position, s.Radius)), stars.Select(s => (s.Position, s.Radius)));
			}
			finally
			{
				// The culture is restored even when an assertion fails; otherwise the changed
				// CurrentCulture would carry into later code on this thread.
				CultureInfo.CurrentCulture = culture;
			}
		}
	}
}
