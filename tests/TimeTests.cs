/*
 * Tests the time picker and spinner by building only the time UI on a bare object and driving it
 * frame by frame, repeating by hand the per-frame work the full app does. The constructor resets
 * the player, gives the test a fresh folder, forces the invariant culture and resets
 * TimeMachineManager's limits, rate and present state. Start then builds the UI while it is
 * inactive, runs Init and activates it. Touches are made by setting the mouse state around Frame
 * calls, and field values are read as the texts of the picker's switcher children.
 */
using System;
using System.Globalization;
using System.IO;
using Evrerel.Astronomy;
using Evrerel.Interface;
using Evrerel.SolarWalk;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Time travel through TimeManager as SolarWalkUI joins it: TimeManagerBuilder's picker and
	/// spinner in a safe zone, Init, then every frame Now = States.isNow and the spinner slid in
	/// while the picker is open (SolarWalkUI.Update), layout and touches (SolarSystem.Update).
	/// </summary>
	public class TimeTests
	{
		/// <summary>2024-03-15 14:31:30 TDB, shown as 14:30 UTC.</summary>
		static readonly double Date = (double)new AstroDate(2024, 3, 15, 14, 31, 30);

		/// <summary>
		/// This is the root control that Frame and Tap lay out; tm is the TimeManager that the
		/// builder attaches to the same object.
		/// </summary>
		Control ui;
		TimeManager tm;

		public TimeTests()
		{
			Player.Reset();
			Debug.unityLogger.logEnabled = false;
			Player.SetPaths(Directory.CreateTempSubdirectory().FullName);
			MouseManager.UnregisterAll();
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			// TimeMachineManager is static, so each constructor widens its limits to the full
			// double range, resumes it and returns it to the present.
			TimeMachineManager.SetDateLimits(double.MinValue, double.MaxValue);
			TimeMachineManager.MaxJDPerSec = -1;
			TimeMachineManager.Resume();
			TimeMachineManager.Now = true;
		}

		void Start()
		{
			States.Load();
			GameObject go = new GameObject("SolarWalkUI");
			// The object is built while inactive and activated only after Init.
			go.SetActive(false);
			ui = go.AddComponent<Control>();
			UIBuild.Add<SafeZoneControl>(go.transform, "SafeZone");
			TimeManagerBuilder.Build(go);
			tm = go.GetComponent<TimeManager>();
			tm.Init();
			go.SetActive(true);
		}

		void Frame(int count = 1)
		{
			for (int i = 0; i < count; i++)
			{
				tm.Now = States.isNow;
				// While the picker is open the spinner's right border is 0. Otherwise it is moved
				// out by the spinner's own design width.
				tm.timeSpinner.BorderMax.x = tm.timePicker.Opened ? 0 : -tm.timeSpinner.DesignSize.x;
				ui.Layout();
				MouseManager.Update();
				Player.Frame();
			}
		}

		Control Part(string path)
		{
			return tm.timePicker.transform.Find(path).GetComponent<Control>();
		}

		string Text(string field)
		{
			return ((SpriteText)Part("switcher/" + field)).Text;
		}

		/// <summary>
		/// The press and the release happen on two separate frames over the control's centre.
		/// Layout runs first so ScreenRect is current.
		/// </summary>
		void Tap(Control c)
		{
			ui.Layout();
			Input.SetMousePosition(c.ScreenRect.center);
			Input.SetMouseButton(0, true);
			Frame();
			Input.SetMouseButton(0, false);
			Frame();
		}

		/// <summary>Opens the picker and waits till its fields are out.</summary>
		void Open()
		{
			Tap(Part("clock"));
			Frame(31);
		}

		/// <summary>Drags the spinner by dy points; held still before the release unless it flings.</summary>
		void Drag(float dy, bool fling = false)
		{
			Vector2 p = tm.timeSpinner.ScreenRect.center;
			Input.SetMousePosition(p);
			Input.SetMouseButton(0, true);
			Frame();
			// The drag is made of four equal moves; for dy of -80 the pointer goes to -20, -40,
			// -60 and -80. Ten still frames before the release slow it so no fling follows, and
			// fling skips them.
			for (int i = 1; i <= 4; i++)
			{
				Input.SetMousePosition(p + new Vector2(0, dy * i / 4));
				Frame();
			}
			Frame(fling ? 0 : 10);
			Input.SetMouseButton(0, false);
			Frame();
		}

		DateTime ShownDay()
		{
			return new DateTime(int.Parse(Text("year/text")), int.Parse(Text("month/text")), int.Parse(Text("day/text")));
		}

		[Fact]
		public void TheClockButtonOpensThePickerOnTheSelectedDateAndTime()
		{
			// The twelve-hour short-time pattern gives the picker an am/pm field. The expected
			// string is formatted the same way, from local time because the picker shows local
			// time.
			CultureInfo twelveHours = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			twelveHours.DateTimeFormat.ShortTimePattern = "h:mm tt";
			CultureInfo.CurrentCulture = twelveHours;
			Start();
			tm.UpdateValue(Date);
			Tap(Part("clock"));
			Assert.True(tm.timePicker.Opened);
			DateTime local = new DateTime(2024, 3, 15, 14, 30, 20, DateTimeKind.Utc).ToLocalTime();
			Assert.Equal(local.ToString("yyyy MM dd hh mm tt", CultureInfo.InvariantCulture),
				string.Join(" ", Text("year/text"), Text("month/text"), Text("day/text"), Text("hour/text"), Text("minute/text"), Text("am")));
		}

		[Fact]
		public void DraggingTheSpinnerMovesTimeByTheChosenFieldAndTheFieldsFollow()
		{
			Start();
			Open();
			Tap(Part("switcher/day"));
			double jd = TimeMachineManager.JD;
			DateTime day = ShownDay();
			// In day mode a drag of -80 points moves the date one day later. The following +160
			// moves it two days back, to one day before the start, and the shown day follows each
			// time.
			Drag(-80);
			Assert.Equal(jd + 1, TimeMachineManager.JD, 4);
			Assert.Equal(day.AddDays(1), ShownDay());
			Drag(160);
			Assert.Equal(jd - 1, TimeMachineManager.JD, 4);
			Assert.Equal(day.AddDays(-1), ShownDay());
		}

		[Fact]
		public void TheNowButtonGoesBackToThePresent()
		{
			Start();
			Open();
			// A long drag leaves the present and clears States.isNow. The handler, subscribed
			// before the waiting frames, records that the now button raises NowChanged.
			Drag(-400);
			Assert.False(States.isNow);
			bool changed = false;
			tm.NowChanged += () => changed = true;
			Frame(31);
			Tap(Part("now"));
			Assert.True(changed);
			Assert.True(States.isNow && TimeMachineManager.Now && tm.Now);
			Assert.Equal(TimeMachineManager.NowJD, tm.JD, 4);
		}

		[Fact]
		public void ASatellitesDateLimitsHoldTheDate()
		{
			Start();
			double jd = tm.JD;
			// The limits are one day back and one and a half days ahead. A three-day forward drag
			// (-240) stops at +1.5, and a five-day backward drag (+400) stops at -1.
			tm.SetDateLimits(jd - 1, jd + 1.5);
			Open();
			Tap(Part("switcher/day"));
			Drag(-240);
			Assert.Equal(jd + 1.5, tm.JD, 6);
			Drag(400);
			Assert.Equal(jd - 1, tm.JD, 6);
		}

		[Fact]
		public void TheChosenDateIsKeptAcrossARestart()
		{
			Start();
			tm.UpdateValue(Date);
			Frame();
			States.Save();
			// What States.Save adds once SolarWalkUI is up.
			States.SaveJD(tm.JD);
			PlayerPrefs.Save();

			// Player.Reset and a new Start act as a relaunch.
			Player.Reset();
			Start();
			// SolarSystem.Start goes to the present before SolarWalkUI applies the saved flag.
			TimeMachineManager.Now = true;
			Frame();
			// After one frame tm.Now follows States.isNow, which was loaded as false, so the saved
			// date wins over the present.
			Assert.False(tm.Now);
			Assert.Equal(Date, tm.JD, 5);
		}

		[Fact]
		public void TheYearFieldTurnsTheDateByYears()
		{
			Start();
			tm.UpdateValue(Date);
			Open();
			Tap(Part("switcher/year"));
			// Year is mode 0, and a drag of -80 points moves the date by one Julian year of 365.25
			// days.
			Assert.Equal(0, tm.timePicker.GetSelectedMode());
			Drag(-80);
			Assert.Equal(365.25, tm.JD - Date, 6);
			// Mode 4, the minute mode the getter gives, selects the minute field.
			tm.timePicker.SetSelectedMode(4);
			Assert.Equal("minute", tm.timePicker.SelectedMode);
		}

		[Fact]
		public void ASpinnerWithoutAValueProviderKeepsItsSpeedAcrossAPause()
		{
			// Without a value provider the spinner keeps its own rate. Pause reports 0 and Resume
			// brings back the 2 it was set to.
			OriginalSpinner spinner = new GameObject("Spinner").AddComponent<OriginalSpinner>();
			spinner.setJDPerSec(2, 10);
			spinner.Pause();
			Assert.Equal(0, spinner.getJDPerSec());
			spinner.Resume();
			Assert.Equal(2, spinner.getJDPerSec());
		}

		[Fact]
		public void AFlingStopsAtTheLimit()
		{
			Start();
			tm.UpdateValue(Date);
			tm.SetDateLimits(Date, Date + 1);
			tm.timePicker.OnModeChanged(tm.timePicker, 2);
			// A fast upward slide of 600 points in 0.1 seconds starts a fling. The limit one day
			// ahead stops it and sets the rate to 0.
			tm.timeSpinner.OnSlide(Vector2.zero, new Vector2(0, -600), 0.1f);
			Frame(10);
			Assert.Equal(Date + 1, tm.JD, 6);
			Assert.Equal(0, TimeMachineManager.JDPerSec);
		}

		[Fact]
		public void NowResetsTheRate()
		{
			Start();
			Open();
			Drag(-400, true);
			Frame(31);
			// The fling leaves a nonzero rate. Now sets it back to 1/86400 days per second, which
			// is real time, since a day has 86400 seconds.
			Assert.NotEqual(0, TimeMachineManager.JDPerSec);
			Tap(Part("now"));
			Frame(3);
			Assert.Equal(1.0 / 86400, TimeMachineManager.JDPerSec, 12);
		}
	}
}
