/*
 * Checks the search panel against the main scene, which is booted once for all tests through an
 * xUnit class fixture. SearchScene starts the app in a fresh temporary folder with English text
 * and an empty search index, and keeps its PanelManager. Each test opens SearchView, types through
 * Input.SetInputString plus one frame, and then reads the provider's result rows or taps shown
 * items. Because the scene is shared, each test leaves the panel closed, either with the back key
 * or by selecting an object.
 */
using System;
using System.IO;
using System.Linq;
using Evrerel.Interface;
using Evrerel.SolarWalk;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The main scene, built once for the search tests: the host starts it, the licence is refused
	/// and the tests drive the frames themselves.
	/// </summary>
	public class SearchScene
	{
		public readonly PanelManager Panels;

		public SearchScene()
		{
			Fingers.StartMain(7, () =>
			{
				Player.SetPaths(Directory.CreateTempSubdirectory().FullName);
				Localization.activeLanguage = "en";
				SearchIndex.Instance.Clear();
			});
			Panels = GameObject.Find("PanelManager").GetComponent<PanelManager>();
		}
	}

	/// <summary>
	/// Search (issue 6): the search button opens SearchView with SolarWalkSearchProvider; typed text
	/// filters by names and synonyms; a row selected closes the panel and flies to the object.
	/// </summary>
	public class SearchTests : IClassFixture<SearchScene>
	{
		readonly PanelManager panels;

		public SearchTests(SearchScene scene)
		{
			panels = scene.Panels;
		}

		/// <summary>
		/// Sets the pending input and runs one frame so the view takes it in. A '\b' character
		/// erases the previous letter, which the tests use to clear one query before typing the
		/// next.
		/// </summary>
		static void Type(string text)
		{
			Input.SetInputString(text);
			Player.Frame();
		}

		static void Back()
		{
			Fingers.Key(KeyCode.Escape);
			Fingers.Wait(0.5f);
		}

		SearchView Open()
		{
			panels.Open<SearchView>();
			Fingers.Wait(0.5f);
			return panels.GetPanel<SearchView>();
		}

		/// <summary>
		/// Only the display names of the first result section are returned.
		/// </summary>
		static string[] Found(SearchView view)
		{
			return view.SearchProvider.SearchResults[0].Items.Select(i => i.displayName).ToArray();
		}

		[Fact]
		public void SearchButtonTypeAndSelectFliesToTheBody()
		{
			// Three seconds let the scene settle before the search button is tapped. Selecting
			// Mars closes every panel, and after four seconds of flight Mars is the current
			// planet.
			Fingers.Wait(3);
			Fingers.Tap(Fingers.Shown("SearchButton"));
			Fingers.Wait(0.5f);
			Assert.True(panels.GetPanel<SearchView>().Opened);
			Type("mar");
			Fingers.Tap(Fingers.Shown("Item Mars"));
			Fingers.Wait(4);
			Assert.False(panels.IsAnyOpened);
			Assert.Equal("mars", SolarSystem.CurrentPlanet.name);
		}

		[Fact]
		public void TypingFiltersByNameAndSynonymLetterCaseAside()
		{
			SearchView view = Open();
			// Upper-case input still finds Mars. Each later call deletes the previous query with
			// one backspace per character, such as four for 'luna' and thirteen for 'space
			// station'.
			Type("MAR");
			Assert.Equal(new[] { "Mars" }, Found(view));
			Assert.NotNull(Fingers.Shown("Item Mars"));
			// 'luna' finds Moon and 'space station' finds ISS, so matching also covers synonyms.
			Type("\b\b\bluna");
			Assert.Equal(new[] { "Moon" }, Found(view));
			Type("\b\b\b\bspace station");
			Assert.Equal(new[] { "ISS" }, Found(view));
			Type(new string('\b', 13) + "vega");
			Assert.Equal(new[] { "Vega" }, Found(view));
			Back();
		}

		[Fact]
		public void TabsHoldPlanetsMoonsGroupsStarsAndSatellites()
		{
			SearchView view = Open();
			var tabs = view.SearchProvider.Tabs;
			// There are three tabs. The solar tab's first section lists the Sun, the planets and
			// two groups; indexes 4, 10 and 11 are Mars, the dwarf-planet group and the comets,
			// whose children hold their members.
			Assert.Equal(new[] { "SOLAR", "STAR", "SATELLITES" }, tabs.Select(t => t.Title));
			var solar = tabs[0][0].Items;
			Assert.Equal(new[] { "Sun", "Mercury", "Venus", "Earth", "Mars", "Jupiter", "Saturn", "Uranus", "Neptune", "Pluto",
				"Dwarf planets and asteroids", "Comets" }, solar.Select(i => i.displayName));
			Assert.Equal(new[] { "Phobos", "Deimos" }, solar[4].Children[0].Items.Select(i => i.displayName));
			Assert.Contains("Ceres", solar[10].Children[0].Items.Select(i => i.displayName));
			Assert.Contains("Halley's Comet", solar[11].Children[0].Items.Select(i => i.displayName));
			Assert.Equal("Sirius", tabs[1][0].Items[0].displayName);
			Assert.Contains("ISS", tabs[2][0].Items.Select(i => i.displayName));

			// Tab2 shows the satellite list, and Tab0 returns to the first tab before the panel
			// closes.
			Fingers.Tap(Fingers.Shown("Tab2"));
			Assert.NotNull(Fingers.Shown("Item ISS"));
			Fingers.Tap(Fingers.Shown("Tab0"));
			Back();
		}

		[Fact]
		public void NothingFoundCannotBeSelected()
		{
			Planet before = SolarSystem.CurrentPlanet;
			SearchView view = Open();
			Type("zzz");
			// With no match the provider shows one row that cannot be selected. Tapping it neither
			// closes the view nor changes the current planet.
			Assert.Equal(new[] { "Nothing found" }, Found(view));
			Assert.False(view.SearchProvider.SearchResults[0].Items[0].isSelectable);
			Fingers.Tap(Fingers.Shown("Item Nothing found"));
			Fingers.Wait(0.5f);
			Assert.True(view.Opened);
			Assert.Same(before, SolarSystem.CurrentPlanet);
			Back();
		}

		[Fact]
		public void BackKeyLeavesAPageThenClosesThePanel()
		{
			SearchView view = Open();
			// Opening a group adds a page. The first Back returns to the top list with the view
			// still open, and the second closes the panel.
			Fingers.Tap(Fingers.Shown("Item Dwarf planets and asteroids"));
			Assert.NotNull(Fingers.Shown("Item Ceres"));
			Back();
			Assert.True(view.Opened);
			Assert.NotNull(Fingers.Shown("Item Sun"));
			Back();
			Assert.False(view.Opened);
			Assert.False(panels.IsAnyOpened);
		}
	}
}
