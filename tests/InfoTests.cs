/*
 * Drives the info panel through the example host. Each test starts the main scene on a fresh
 * player, opens the panel from the info button, taps controls by name and reads back the visible
 * SpriteText strings. Log lines are captured from before the host starts, prefixed with their
 * LogType, so that NoExceptions can reject any Exception or Error entry. The last test skips the
 * panel and builds InfoProvider by reflection to check the sections, figures and facts of each
 * body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Evrerel.Interface;
using Evrerel.Network;
using Evrerel.SolarWalk;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The info panel, opened from the caption's info button on the selected body (the Earth at start).</summary>
	public class InfoTests : IDisposable
	{
		/// <summary>
		/// Made inside the prepare callback so it records from scene start; it stays null if a test
		/// never calls Start.
		/// </summary>
		LogLines logs;

		void Start()
		{
			// Runs on the reset player before the host starts: it clears saved preferences, fixes
			// the language to English and empties InfoProvider's private static instance field.
			Fingers.StartMain(7, () =>
			{
				PlayerPrefs.DeleteAll();
				Localization.activeLanguage = "en";
				typeof(InfoProvider).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
				logs = new LogLines((text, type) => type + " " + text);
			});
		}

		public void Dispose()
		{
			// Null-conditional because Dispose runs even when Start was never reached; disposing
			// unhooks the log handler.
			logs?.Dispose();
		}

		static void Tap(string name, float wait = 1)
		{
			// A missing or hidden control fails here with its name rather than as a null reference
			// inside Fingers.Tap.
			Control c = Fingers.Shown(name);
			Assert.True(c != null, name + " is not on the screen");
			Fingers.Tap(c);
			Fingers.Wait(wait);
		}

		static string[] Texts()
		{
			// Only visible SpriteText controls count, so text in hidden sections cannot satisfy a
			// Contains check.
			return MouseManager.Controls.OfType<SpriteText>().Where(t => t.Visible).Select(t => t.Text).ToArray();
		}

		static void OpenInfo()
		{
			Tap("InfoButton", 3);
			Assert.Equal(SolarSystem.State.InfoScreen, SolarSystem.Instance.CurrentState);
		}

		static InfoView View
		{
			get { return GameObject.Find("/PanelManager").GetComponent<PanelManager>().GetPanel<InfoView>(); }
		}

		static string Facts(string ident, int n)
		{
			// For example, ("Earth", 1) looks up "fact_Earth_01" in the "facts" table.
			return Localization.Localize(string.Format("fact_{0}_{1:00}", ident, n), "facts");
		}

		void NoExceptions()
		{
			Assert.DoesNotContain(logs, l => l.StartsWith("Exception") || l.StartsWith("Error"));
		}

		[Fact]
		public void OpensWithTitleSectionsAndFactsThenRateBarWhenDue()
		{
			Start();
			double jd = TimeMachineManager.JD;
			OpenInfo();
			Fingers.Wait(1);
			// The int argument is a count of decimal places, so the clock must agree to six places
			// while the panel is open.
			Assert.Equal(jd, TimeMachineManager.JD, 6);
			Assert.Contains("Earth", Texts());
			string[] menu = { "MenuObject", "MenuGenInfo", "MenuFigures", "MenuInterior", "MenuGallery", "MenuWiki" };
			// Dropping hidden entries and sorting by descending ScreenRect.y must return the list
			// unchanged, so all six show and stack in this order.
			Assert.Equal(menu, menu.Where(m => Fingers.Shown(m) != null).OrderByDescending(m => Fingers.Shown(m).ScreenRect.y));
			Assert.Null(Fingers.Shown("RateView"));

			// A tap on the facts bar shows another of the body's facts.
			string[] earthFacts = { Facts("Earth", 1), Facts("Earth", 2), Facts("Earth", 3) };
			// A fixed seed makes the twelve taps repeatable. Every text seen must be one of
			// Earth's three facts, and more than one must turn up.
			UnityEngine.Random.InitState(7);
			var seen = new HashSet<string>();
			for (int i = 0; i < 12; i++)
			{
				Tap("FactView", 0.1f);
				seen.Add(Fingers.Shown("FactView").GetChild<SpriteText>("SafeZone/text").Text);
			}
			Assert.Subset(new HashSet<string>(earthFacts), seen);
			Assert.True(seen.Count > 1);

			// The back button closes it; time runs again.
			Tap("BackButton", 3);
			Assert.False(View.gameObject.activeSelf);
			Assert.NotEqual(SolarSystem.State.InfoScreen, SolarSystem.Instance.CurrentState);
			Assert.NotEqual(jd, TimeMachineManager.JD);

			// From the third start on, the rate bar takes the facts bar's place until a rating is given.
			RateCenter rate = GameObject.Find("/PanelManager").GetComponent<AlertManager>().RateCenter;
			// Two extra counted sessions make the rate bar due at the next opening.
			rate.CountSession();
			rate.CountSession();
			OpenInfo();
			Assert.NotNull(Fingers.Shown("RateView"));
			Assert.Null(Fingers.Shown("FactView"));
			Tap("star4");
			Tap("submit");
			Assert.True(rate.Rated);
			Assert.Contains(logs, l => l.Contains("Rate result: 4"));
			Assert.Null(Fingers.Shown("RateView"));
			Assert.NotNull(Fingers.Shown("FactView"));
			NoExceptions();
		}

		[Fact]
		public void SectionsShowOverviewFiguresInteriorTextAndWebPage()
		{
			Start();
			OpenInfo();
			Tap("MenuGenInfo");
			Assert.Contains("Earth - Overview", Texts());
			Assert.Contains(Localization.Localize("info_Earth", "info"), Texts());

			Tap("MenuFigures");
			Assert.Contains("Earth - Figures", Texts());
			Assert.Contains("Average distance from the Sun", Texts());
			Assert.Contains("1 AU\n149.6 million km\n93.0 million mi", Texts());
			Assert.Contains("15 °C\n59 °F", Texts());

			// The interior section first turns the body and opens the cut-away; a second tap slides its text in.
			Tap("MenuInterior");
			Assert.DoesNotContain(Localization.Localize("interior_Earth", "info"), Texts());
			Tap("MenuInterior");
			Assert.Contains(Localization.Localize("interior_Earth", "info"), Texts());

			Tap("MenuWiki");
			Assert.Contains("Earth - Web page", Texts());
			// Matches the log line that reports the page for Earth being loaded.
			Assert.Contains(logs, l => l.EndsWith("Web view stand-in: load https://en.wikipedia.org/wiki/Earth"));
			NoExceptions();
		}

		[Fact]
		public void TheWebPageHidesWithItsSliderAndSectionsWithoutContentOrDataThrowNothing()
		{
			Start();
			OpenInfo();
			Tap("MenuWiki");
			Tap("MenuWiki");
			// A second tap on the same section hides the page; only the last shown or hidden line
			// is checked.
			Assert.EndsWith("Web view stand-in: hidden", logs.Last(l => l.EndsWith(": shown") || l.EndsWith(": hidden")));

			// Sections with no page of their own, and a table list that has no data yet.
			View.OnButtonClick("MenuAtlas");
			View.OnButtonClick("MenuMissions");
			new GameObject("Table").AddComponent<TableList>();
			Fingers.Wait(1);
			NoExceptions();
		}

		[Fact]
		public void InteriorCutAwayOpensAndClosesAndTheBodyTurnsByHand()
		{
			Start();
			OpenInfo();
			Planet earth = SolarSystem.CurrentPlanet;
			Quaternion before = earth.SurfaceTransform.rotation;
			// A 160-pixel drag over the body in half a second must turn its surface by more than 5
			// degrees.
			Fingers.Drag(new Vector2(640, 360), new Vector2(800, 380), 0.5f);
			Fingers.Wait(0.5f);
			Assert.True(Quaternion.Angle(before, earth.SurfaceTransform.rotation) > 5);

			Tap("MenuInterior", 5);
			GameObject cut = GameObject.Find("dissection(Clone)");
			Assert.NotNull(cut);
			Assert.Equal(earth.TiltTransform, cut.transform.parent);
			Assert.Equal(0.01f, cut.transform.Find("Earth_Outer_Sector").localScale.x, 3);
			Assert.Same(earth.MainMaterial, cut.transform.Find("Earth").GetComponent<Renderer>().sharedMaterials[0]);
			Assert.Same(earth.MainMaterial, cut.transform.Find("Earth_Outer_Sector").GetComponent<Renderer>().sharedMaterial);

			Tap("MenuObject", 0.5f);
			// Leaving the interior plays the animation backwards. After it ends, Unity's bool
			// conversion reports the destroyed clone as false.
			Assert.True(cut.GetComponent<Animation>()["Default Take"].speed < 0);
			Fingers.Wait(2);
			Assert.False(cut);
			NoExceptions();
		}

		[Fact]
		public void GalleryThumbnailsOpenTheBigPictureAndEscapeClosesItThenThePanel()
		{
			Start();
			OpenInfo();
			Tap("MenuGallery");
			Assert.NotNull(Fingers.Shown("Picture 1"));
			Tap("Picture 2");
			// The counter reads index over count, so the second of two pictures shows 2 / 2.
			Assert.Contains("2 / 2", Texts());
			Tap("BigGallery");
			Assert.DoesNotContain("2 / 2", Texts());

			Tap("Picture 1");
			Assert.Contains("1 / 2", Texts());
			// The first Escape closes only the big picture; the second closes the panel, and the
			// info button returns.
			Fingers.Key(KeyCode.Escape);
			Fingers.Wait(1);
			Assert.DoesNotContain("1 / 2", Texts());
			Assert.True(View.gameObject.activeSelf);
			Fingers.Key(KeyCode.Escape);
			Fingers.Wait(3);
			Assert.False(View.gameObject.activeSelf);
			Assert.NotNull(Fingers.Shown("InfoButton"));
			NoExceptions();
		}

		/// <summary>The sections, figures and facts a body gets, read by the provider as the panel would.</summary>
		static InfoProvider Info(IInfoObject body)
		{
			// The non-public constructor and the private _iObject field are reached by reflection,
			// then UpdateData fills the lists the panel reads.
			var provider = (InfoProvider)Activator.CreateInstance(typeof(InfoProvider), true);
			typeof(InfoProvider).GetField("_iObject", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(provider, body);
			provider.UpdateData();
			return provider;
		}

		[Fact]
		public void SectionsFiguresAndFactsFollowTheBody()
		{
			Start();
			SolarSystem ss = SolarSystem.Instance;
			Planet Body(string name) { return ss.AllPlanets.First(p => p.name == name); }
			ss.LoadStarData(ss.AllStars[0], 1);
			ss.LoadStarData(ss.AllStars[1], 5);

			string all = "Object GenInfo Figures Interior Gallery Wiki";
			Assert.Equal(all, string.Join(" ", Info(Body("sun")).availableItems));
			Assert.Equal(all, string.Join(" ", Info(Body("moon")).availableItems));
			Assert.Equal(all, string.Join(" ", Info(Body("neptune")).availableItems));
			Assert.Equal("Object GenInfo Figures Gallery Wiki", string.Join(" ", Info(Body("sat25544")).availableItems));
			Assert.Equal("Object GenInfo Figures Wiki", string.Join(" ", Info(ss.AllStars[0]).availableItems));
			Assert.Equal("Object GenInfo", string.Join(" ", Info(ss.AllStars[1]).availableItems));
			Assert.Equal("Object Gallery", string.Join(" ", Info(Body("phobos")).availableItems));
			Reachability.NetworkReachability = NetworkReachability.NotReachable;
			try
			{
				// Without a network, Earth loses Gallery and Wiki; the finally block restores
				// reachability for later tests.
				Assert.Equal("Object GenInfo Figures Interior", string.Join(" ", Info(Body("earth")).availableItems));
			}
			finally
			{
				Reachability.NetworkReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			}

			// A key ending in a unit stands for its relative, metric and imperial rows, one value a line;
			// the parent's name goes into the distance key; missing values drop out, and a row with none.
			InfoProvider mars = Info(Body("mars"));
			Assert.Equal(new[] { "AVERAGE_DISTANCE_FROM_SUN_METRIC", "ORBITAL_PERIOD", "ROTATION_PERIOD", "RADIUS_METRIC", "MASS_METRIC",
				"GRAVITY_METRIC", "TEMPERATURE", "MOONS" }, mars.figuresKeys);
			// Index 3 is the radius row, with its relative, kilometre and mile lines; index 6 is
			// temperature, written with minus signs.
			Assert.Equal("0.53 × Earth\n3,390 km\n2,106 mi", mars.figuresValues[3]);
			Assert.Equal("−65 °C\n−85 °F", mars.figuresValues[6]);
			InfoProvider moon = Info(Body("moon"));
			Assert.Equal("AVERAGE_DISTANCE_FROM_EARTH_METRIC", moon.figuresKeys[0]);
			// The Moon's distance key names its parent, and this row has no relative line.
			Assert.Equal("384,400 km\n238,900 mi", moon.figuresValues[0]);
			Assert.Equal("−173 °C / 127 °C\n−280 °F / 260 °F", moon.figuresValues[moon.figuresKeys.IndexOf("TEMPERATURE")]);
			Assert.Equal("Canis Major", Info(ss.AllStars[0]).figuresValues[0]);
			Assert.Empty(Info(Body("phobos")).figuresKeys);

			// Facts: the body's own, then those of its group; the pick is random, the ends half as likely.
			InfoProvider iss = Info(Body("sat25544"));
			Assert.Equal(new[] { Facts("25544", 1), Facts("25544", 2), Facts("Satellites", 1), Facts("Satellites", 2) }, iss.facts);
			UnityEngine.Random.InitState(1);
			var counts = mars.facts.ToDictionary(f => f, f => 0);
			// With weights of 1:2:1, the expected counts out of 400 are 100, 200 and 100; each
			// range allows 40 either way.
			for (int i = 0; i < 400; i++)
				counts[mars.GetFact()]++;
			Assert.InRange(counts[mars.facts[0]], 60, 140);
			Assert.InRange(counts[mars.facts[1]], 160, 240);
			Assert.InRange(counts[mars.facts[2]], 60, 140);
			Assert.Equal("FACTS_NOT_AVAILABLE", Info(Body("phobos")).GetFact());
		}
	}
}
