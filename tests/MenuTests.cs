/*
 * Drives the settings menu of the running scene through simulated taps (Fingers) and through
 * IMenuController, and checks each setting's effect on SolarSystem, States, audio and PlayerPrefs.
 * xUnit makes a new instance for each test, so the constructor's Start boots the scene in a fresh
 * temporary folder, and Dispose puts the static settings back and deletes that folder. The helpers
 * find visible controls by type and predicate among MouseManager's registered controls. A test
 * that restarts the app calls Start again, which reopens the menu and refreshes the menu field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evrerel.Interface;
using Evrerel.Interface.Menu;
using Evrerel.SolarWalk;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The settings menu: opened by the menu button, its items run through SolarWalkUI's
	/// IMenuController as the menu calls them. Each test starts the scene in a fresh persistent
	/// folder and goes on past the licence refusal.
	/// </summary>
	public class MenuTests : IDisposable
	{
		/// <summary>
		/// Each test instance gets a new temporary folder, which goes to Player.SetPaths so stored
		/// prefs and files begin empty. Dispose deletes it recursively.
		/// </summary>
		readonly string dir = Directory.CreateTempSubdirectory().FullName;
		/// <summary>
		/// Tests enumerate it as strings to check what an action logged.
		/// </summary>
		readonly LogLines log = new LogLines();
		/// <summary>
		/// Start assigns this from the UI singleton and assigns it again on each call to Start.
		/// </summary>
		IMenuController menu;

		public MenuTests()
		{
			Start();
		}

		public void Dispose()
		{
			log.Dispose();
			// The settings are static: leave them as a first start finds them.
			States.displayMode = States.DisplayMode.Plain;
			States.isOrreryMode = States.isSounds = States.isMusic = true;
			if (Localization.activeLanguage != "en")
			{
				Localization.activeLanguage = "en";
			}
			Directory.Delete(dir, true);
		}

		/// <summary>Starts the app, as at a new start of the device, and opens the menu with its button.</summary>
		void Start()
		{
			// The callback points the player's paths at this test's folder and clears the shared
			// SearchIndex singleton.
			Fingers.StartMain(7, () =>
			{
				Player.SetPaths(dir);
				SearchIndex.Instance.Clear();
			});
			// The menu opens with a tap on its button, followed by half a second of simulated
			// time.
			Fingers.Tap(Visible<Evrerel.Interface.Button>(b => b.name == "MenuButton"));
			Fingers.Wait(0.5f);
			menu = SolarWalkUI.Instance;
		}

		/// <summary>
		/// Returns the first visible control of type T that matches, or null. Tests assert null to
		/// show an item is hidden.
		/// </summary>
		static T Visible<T>(Func<T, bool> which) where T : Control
		{
			return MouseManager.Controls.OfType<T>().FirstOrDefault(c => c.Visible && which(c));
		}

		static SpriteText Text(string text)
		{
			return Visible<SpriteText>(t => t.Text == text);
		}

		/// <summary>
		/// Reads the text of the Comment child of the visible row with that name. If the row is not
		/// visible, FirstOrDefault gives null and this throws NullReferenceException.
		/// </summary>
		static string Comment(string row)
		{
			return Visible<ListItem>(r => r.name == row).transform.Find("Comment").GetComponent<SpriteText>().Text;
		}

		static Planet Earth
		{
			get { return SolarSystem.Instance.earth; }
		}

		[Fact]
		public void TheMenuShowsItsItemsLocalizedWithTheirValuesAndOpensItsPages()
		{
			Assert.True(Visible<NewMenuView>(v => true).Opened);
			Assert.NotNull(Text("Orrery view"));
			Assert.NotNull(Text("Red-cyan 3D"));
			// All three titles must be visible at the same time.
			Assert.Equal(3, new[] { "Sounds", "Music", "English" }.Count(t => Text(t) != null));

			// Comment looks rows up by their localization-key names, while Text finds controls by
			// their shown English text.
			Assert.Equal("Off", Comment("SETTINGS_ANAGLYPH"));
			Fingers.Tap(Text("Red-cyan 3D"));
			Assert.True(States.IsAnaglyphDisplayMode);
			Assert.Equal("On", Comment("SETTINGS_ANAGLYPH"));

			// Opening a sub-page replaces the item list. The main items are not visible until the
			// back button returns to them.
			Fingers.Tap(Text("Rate the app"));
			Assert.NotNull(Text("Rate in the store"));
			Assert.Null(Text("Orrery view"));
			Fingers.Tap(Visible<Evrerel.Interface.Button>(b => b.name == "BackButton"));
			Assert.NotNull(Text("Orrery view"));
		}

		[Fact]
		public void OrreryAndTrueScaleSwitchThroughTheirAnimation()
		{
			Assert.Equal(SolarSystem.State.OrreryMode, SolarSystem.SLWState);
			// Turning orrery off first enters TurnOrreryOff. Six simulated seconds let it settle
			// into ProportionalMode, where Earth has its real radius.
			menu.SetBoolean("Orrery", false);
			Assert.Equal(SolarSystem.State.TurnOrreryOff, SolarSystem.SLWState);
			Fingers.Wait(6);
			Assert.Equal(SolarSystem.State.ProportionalMode, SolarSystem.SLWState);
			Assert.False(menu.GetBoolean("Orrery"));
			Assert.Equal(Earth.RealRadius, Earth.Radius);

			// With the popup of the single planet mode, the clip fades it out as it grows the bodies.
			SolarSystem.SinglePlanetMode = true;
			// The try/finally puts the static SinglePlanetMode flag back even if the call throws.
			try
			{
				menu.SetBoolean("Orrery", true);
			}
			finally
			{
				SolarSystem.SinglePlanetMode = false;
			}
			Assert.Equal(SolarSystem.State.TurnOrreryOn, SolarSystem.SLWState);
			// One second in, the popup's alpha is strictly between 0.01 and 0.99, so a fade is
			// under way. After five more seconds the popup object is gone and radii are scaled by
			// MultRadius.
			Fingers.Wait(1);
			Color popup = GameObject.Find("SolarAnimator/StereoInfo").GetComponent<Renderer>().material.GetColor("_Color");
			Assert.InRange(popup.a, 0.01f, 0.99f);
			Fingers.Wait(5);
			Assert.Equal(SolarSystem.State.OrreryMode, SolarSystem.SLWState);
			Assert.True(States.isOrreryMode);
			Assert.Equal(Earth.MultRadius * Earth.RealRadius, Earth.Radius);
			Assert.Null(GameObject.Find("SolarAnimator/StereoInfo"));
		}

		[Fact]
		public void RedCyanHidesTheInfoButtonAndHintsOnce()
		{
			// Red-cyan mode creates the left anaglyph camera and shows the StereoInfo hint. Its
			// text mesh holds line breaks, so these are turned into spaces before the text is
			// compared with the localized body.
			menu.SetBoolean("Anaglyph", true);
			Fingers.Wait(1);
			Assert.True(menu.GetBoolean("Anaglyph"));
			Assert.NotNull(SolarSystem.Instance.SolarCameraManager.LeftAnaglyphMainCamera);
			Assert.Equal(Localization.Localize("StereoInfoBody"), GameObject.Find("StereoInfo").GetComponent<TextMesh>().text.Replace("\n", " "));
			// A touch end on the solar system dismisses the hint. The info button stays hidden
			// while the mode is on, and DisplayMode is stored as 1.
			SolarWalkUI.Instance.SolarSystemTouchEnd();
			Fingers.Wait(1);
			Assert.Null(Visible<Evrerel.Interface.Button>(b => b.name == "InfoButton"));
			Assert.Equal(1, PlayerPrefs.GetInt("DisplayMode"));

			menu.SetBoolean("Anaglyph", false);
			Fingers.Wait(1);
			Assert.Null(SolarSystem.Instance.SolarCameraManager.LeftAnaglyphMainCamera);
			Assert.NotNull(Visible<Evrerel.Interface.Button>(b => b.name == "InfoButton"));
			// Turning the mode on a second time shows no hint.
			menu.SetBoolean("Anaglyph", true);
			Assert.Null(GameObject.Find("StereoInfo"));
		}

		[Fact]
		public void SoundAndMusicAreObeyed()
		{
			// Sound and music are stored under separate keys. Both are read with a default of 1,
			// so the sum is 0 only if muting wrote 0 to each key.
			Audio.AudioPlayer player = GameObject.Find("Audio").GetComponent<Audio.AudioPlayer>();
			Assert.True(player.Music.isPlaying);
			menu.SetBoolean("Music", false);
			menu.SetBoolean("Sound", false);
			Fingers.Wait(0.1f);
			Assert.False(player.Music.isPlaying);
			Assert.False(Audio.IsSoundsOn());
			Assert.Equal(0, PlayerPrefs.GetInt("Sound", 1) + PlayerPrefs.GetInt("Music", 1));
			menu.SetBoolean("Music", true);
			Fingers.Wait(0.1f);
			Assert.True(player.Music.isPlaying);
		}

		[Fact]
		public void ALanguageFromTheListRestartsTheAppInIt()
		{
			// Picking a language sets activeLanguage at once. The relabelled scene, with its menu
			// texts, appears only after the app restarts, hence nine seconds of waiting.
			menu.PerformAction("OpenLanguage", null);
			Fingers.Wait(0.1f);
			Assert.NotNull(Text("Language of the device"));
			Fingers.Tap(Text("Русский"));
			Assert.Equal("ru", Localization.activeLanguage);
			Fingers.Wait(9);
			Assert.NotNull(Text("Земля"));
			Fingers.Tap(Visible<Evrerel.Interface.Button>(b => b.name == "MenuButton"));
			Fingers.Wait(0.5f);
			Assert.NotNull(Text("Режим планетария"));
			Assert.NotNull(Text("Русский"));

			((IMenuController)SolarWalkUI.Instance).PerformAction("OpenLanguage", null);
			Fingers.Wait(0.1f);
			Fingers.Tap(Text("Deutsch"));
			Fingers.Wait(9);
			Assert.NotNull(Text("Erde"));
		}

		[Fact]
		public void ShareShowsTheSheetWhoseButtonsShareOrHideIt()
		{
			// Cancel hides the sheet without sharing. The second round reopens the menu before
			// sharing again.
			menu.PerformAction("Share", null);
			Fingers.Wait(1);
			Assert.NotNull(Visible<Evrerel.Interface.Button>(b => b.name == "btnShare"));
			Fingers.Tap(Visible<Evrerel.Interface.Button>(b => b.name == "btnCancel"));
			Fingers.Wait(1);
			Assert.Null(Visible<Evrerel.Interface.Button>(b => b.name == "btnShare"));

			Fingers.Tap(Visible<Evrerel.Interface.Button>(b => b.name == "MenuButton"));
			menu.PerformAction("Share", null);
			Fingers.Wait(1);
			// Sharing writes screenshot.png into the test's folder and logs a message that names
			// that file's path.
			Fingers.Tap(Visible<Evrerel.Interface.Button>(b => b.name == "btnShare"));
			Fingers.Wait(0.5f);
			string screenshot = Path.Combine(dir, "screenshot.png");
			Assert.True(File.Exists(screenshot));
			Assert.Contains(log, l => l.StartsWith("Share sheet stand-in: message \"Look at the solar system in 3D!") && l.Contains(screenshot));
		}

		[Fact]
		public void FeedbackRateStoreAndLinksGoToTheirServices()
		{
			// Feedback logs an e-mail line whose text includes the device description.
			menu.PerformAction("SendFeedback", null);
			Assert.Contains(log, l => l.StartsWith("E-mail stand-in: to support@company.example") && l.Contains(Evrerel.Device.GetDeviceDescription()));
			menu.PerformAction("OpenItem", "Rate");
			Fingers.Wait(0.1f);
			Assert.NotNull(Text("Rate in the store"));
			// Rating with 5 marks RateCenter as rated. Two of the following calls log this app's
			// own store page, OpenMarket logs the page named in its argument, and OpenUrl goes
			// through Application.OpenURL.
			menu.PerformAction("RateWithValue", "5");
			Assert.True(SolarWalkUI.Instance.AlertManagerInstance.RateCenter.Rated);
			menu.PerformAction("Rate", null);
			menu.PerformAction("OpenMarket", "com.example.apps");
			menu.PerformAction("OpenUrl", "http://www.example.com");
			Assert.Equal(2, log.Count(l => l.StartsWith("Store stand-in: open the store page of " + Versions.BundleId)));
			Assert.Contains(log, l => l.StartsWith("Store stand-in: open the store page of com.example.apps"));
			Assert.Contains("Application.OpenURL: http://www.example.com", log);
		}

		[Fact]
		public void UnknownNamesThrowAndTheMenuFileUsesOnlyKnownOnes()
		{
			// Each IMenuController entry point rejects an unknown name with
			// InvalidOperationException.
			Assert.Throws<InvalidOperationException>(() => menu.GetBoolean("Nope"));
			Assert.Throws<InvalidOperationException>(() => menu.SetBoolean("Nope", true));
			Assert.Throws<InvalidOperationException>(() => menu.GetString("Nope"));
			Assert.Throws<InvalidOperationException>(() => menu.PerformAction("Nope", null));
			// Walks every item of menu.json, nested ones included, and calls the getter for each
			// name the item uses, so any name the controller lacks makes the test throw. Each
			// title must also localize to something other than its own key.
			foreach (MenuItem item in Items(MenuBuilder.Instance.Load(Path.Combine(Application.streamingAssetsPath, "menu.json"))))
			{
				if (item.Bool != null)
					menu.GetBoolean(item.Bool);
				if (item.Text != null)
					menu.GetString(item.Text);
				if (item.Comment != null)
					menu.GetString(item.Comment);
				Assert.NotEqual(item.Title, Localization.Localize(item.Title));
			}
		}

		/// <summary>
		/// The walk is depth-first with each parent before its children. A null Items list counts
		/// as having no children.
		/// </summary>
		static IEnumerable<MenuItem> Items(MenuItem item)
		{
			return new[] { item }.Concat((item.Items ?? new List<MenuItem>()).SelectMany(Items));
		}

		[Fact]
		public void SettingsPersistThroughStatesToTheNextStart()
		{
			menu.SetBoolean("Orrery", false);
			menu.SetBoolean("Anaglyph", true);
			menu.SetBoolean("Sound", false);
			// Five seconds let the orrery switch finish, so the stored state is the final one.
			Fingers.Wait(5);
			PlayerPrefs.Save(); // as the engine does when the app ends
			// This restart reads the saved prefs back. Music was never changed, so it stays on.
			Start();
			Assert.Equal(SolarSystem.State.ProportionalMode, SolarSystem.SLWState);
			Assert.Equal(Earth.RealRadius, Earth.Radius);
			Assert.NotNull(SolarSystem.Instance.SolarCameraManager.LeftAnaglyphMainCamera);
			Assert.False(States.isSounds);
			Assert.True(States.isMusic);
		}
	}
}
