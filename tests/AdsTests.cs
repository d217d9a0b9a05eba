/*
 * Checks InterstitialsController and AdCenter by writing JSON rule sets into the remote config and
 * counting exact lines that LogLines collects. Each test starts from Player.Reset, a fresh
 * temporary folder for saved data and Random seeded with 7, so each run gives the same result.
 * Dispose puts the shared static state back, so one test's fill flag and rules never reach the
 * next. The delay tests depend on Fingers.Wait letting the given number of seconds pass before the
 * next call.
 */
using System;
using System.IO;
using System.Linq;
using Evrerel.Service;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Interstitials as SolarWalkUI joins them: CreateAds makes the controller, a closed panel calls
	/// TryToShowInterstitial("Interstitial"), OnDestroy saves the session length. Rules come from
	/// the remote config stand-in; the log is read back from Application.logMessageReceived.
	/// </summary>
	public class AdsTests : IDisposable
	{
		/// <summary>
		/// Holds the lines logged from the moment the constructor creates it; Dispose releases it.
		/// </summary>
		readonly LogLines log;

		/// <summary>
		/// xUnit builds a new instance for each test, so this setup runs before every test.
		/// </summary>
		public AdsTests()
		{
			Player.Reset();
			Debug.unityLogger.logEnabled = false;
			Player.SetPaths(Directory.CreateTempSubdirectory().FullName);
			// A fixed seed makes the random draws repeat, so the 450 to 550 range for the 0.5
			// probability gives the same outcome on every run.
			UnityEngine.Random.InitState(7);
			log = new LogLines();
		}

		/// <summary>
		/// The fill flag and the rules are static, so without this reset a test that sets them
		/// would change the results of the next test.
		/// </summary>
		public void Dispose()
		{
			log.Dispose();
			InterstitialAd.TestFill = false;
			Rules(null);
		}

		/// <summary>
		/// Only whole lines that match exactly are counted; a line with any extra text is not.
		/// </summary>
		int Count(string line)
		{
			return log.Count(x => x == line);
		}

		/// <summary>
		/// Init runs after the value is stored so the new JSON takes effect at once;
		/// RulesReloadedOnFetchComplete relies on this call raising OnRulesUpdated.
		/// </summary>
		static void Rules(string json)
		{
			RemoteConfigServer.SetValue("ads_config_json", json);
			RemoteConfig.Instance.Init();
		}

		[Fact]
		public void PanelClosedAsksTheWaterfallAndShowsAGivenFillOnceAfterTheDelay()
		{
			// Half of a 2 s medium session: the first second is delayed.
			PlayerPrefs.SetFloat("MediumSession", 2f);
			Rules("""
				[{ "adID": "Interstitial", "adDelayInPercents": 0.5, "adUnits": [
				{ "type": "google", "value": "unit-1", "unitID": "first" }, { "type": "google", "value": "unit-2", "unitID": "second" }] }]
				""");
			// Fill is still off, so the loads the constructor starts for both units fail, which
			// gives the two FailedToLoad events.
			InterstitialsController ads = new InterstitialsController(() => true, "http://ads-db.example/ads");
			Assert.Equal(2, Count("Ads analytics stand-in: event Ad / FailedToLoad"));

			// Under 1 s has passed, which is inside the delayed half of the 2 s session, so the
			// try is only counted as a delay.
			ads.TryToShowInterstitial("Interstitial");
			Assert.Equal(1, Count("Ads analytics stand-in: event Ad / Delay / Interstitial"));

			Fingers.Wait(1.1f);
			InterstitialAd.TestFill = true;
			// The delay is over, but the loads failed before fill was turned on, so this try
			// reports NotLoaded and asks both units to load again, which makes two load requests
			// each.
			ads.TryToShowInterstitial("Interstitial");
			Assert.Equal(1, Count("Ads analytics stand-in: event Ad / NotLoaded / Interstitial"));
			Assert.Equal(2, Count("Ads stand-in: load asked for unit unit-1"));
			Assert.Equal(2, Count("Ads stand-in: load asked for unit unit-2"));

			// Both units are now filled, and only the first unit in rule order is shown.
			ads.TryToShowInterstitial("Interstitial");
			Assert.Equal(1, Count("Ads analytics stand-in: event Ad / Show / Interstitial"));
			Assert.Equal(1, Count("Ads stand-in: show asked for unit unit-1"));
			Assert.Equal(0, Count("Ads stand-in: show asked for unit unit-2"));
			Assert.Equal(1, Count("AdsWaterfall first 0"));

			// The user closes the ad on the next frame; the shown unit is made anew and loaded again.
			Player.Frame();
			Assert.Equal(1, Count("Ads stand-in: unit unit-1 closed"));
			// Only the shown unit is made anew and loaded, so unit-1 reaches 3 load requests while
			// unit-2 stays at 2.
			Assert.Equal(3, Count("Ads stand-in: load asked for unit unit-1"));
			Assert.Equal(2, Count("Ads stand-in: load asked for unit unit-2"));
			Assert.Equal(1, Count("Ads stand-in: show asked for unit unit-1"));

			ads.SaveSessionLength();
			// The stored length is a weighted mean in which the old value counts five times and
			// this session once. For example, an old value of 2 s and an 8 s session give (10 + 8)
			// / 6 = 3 s.
			Assert.Equal((2f * 5f + Time.realtimeSinceStartup) / 6f, PlayerPrefs.GetFloat("MediumSession"), 4);
			ads.Destroy();
		}

		[Fact]
		public void AnAdIdDroppedFromTheRulesIsNoLongerTriedAndTheKeptOneLoadsAgain()
		{
			Rules("""
				[{ "adID": "Kept", "adUnits": [{ "type": "google", "value": "unit-1" }] },
				{ "adID": "Dropped", "adUnits": [{ "type": "google", "value": "unit-2" }] }]
				""");
			InterstitialsController ads = new InterstitialsController(() => true);
			// Fill is turned on before the rules change, so the load that the change starts for
			// Kept is the one that succeeds.
			InterstitialAd.TestFill = true;
			Rules("""[{ "adID": "Kept", "adUnits": [{ "type": "google", "value": "unit-1" }] }]""");
			ads.TryToShowInterstitial("Dropped");
			// An ID that the new rules no longer contain is not tried at all, so it does not even
			// log a Try event.
			Assert.Equal(0, Count("Ads analytics stand-in: event Ad / Try / Dropped"));
			ads.TryToShowInterstitial("Kept");
			Assert.Equal(1, Count("Ads analytics stand-in: event Ad / Show / Kept"));
			ads.Destroy();
		}

		[Fact]
		public void DelayInSecondsAndInPercentOfTheSession()
		{
			Rules("""[{ "adID": "Seconds", "adDelayInSeconds": 2 }, { "adID": "Percent", "adDelayInPercents": 0.25 }]""");
			// With a 20 s session, 0.25 delays the Percent ID for 5 s; an ID that no rule names is
			// never delayed.
			AdCenter center = new AdCenter(20f);
			Assert.True(center.ShouldDelayAd("Seconds"));
			Assert.True(center.ShouldDelayAd("Percent"));
			Assert.False(center.ShouldDelayAd("Unknown"));

			Fingers.Wait(2.1f);
			// 2.1 s is past the 2 s delay but below Percent's 5 s.
			Assert.False(center.ShouldDelayAd("Seconds"));
			Assert.True(center.ShouldDelayAd("Percent"));

			Fingers.Wait(3f);
			// 5.1 s has now passed, which is beyond the 5 s.
			Assert.False(center.ShouldDelayAd("Percent"));
			center.Destroy();
		}

		[Fact]
		public void ProbabilityOfTheBlockChosenByAdId()
		{
			Rules("""
				[{ "adID": "Always", "adProbability": 1 }, { "adID": "Never", "adProbability": 0 },
				{ "adID": "Half", "adProbability": 0.5 }, { "adID": "Windowed", "adProbability": 0.7, "coef": 1 }]
				""");
			AdCenter center = new AdCenter(60f);
			int half = 0;
			for (int i = 0; i < 1000; i++)
			{
				// Probability 1 never skips, 0 always skips, and an unknown ID is never skipped.
				Assert.False(center.ShouldIgnoreAd("Always"));
				Assert.True(center.ShouldIgnoreAd("Never"));
				Assert.False(center.ShouldIgnoreAd("Unknown"));
				half += center.ShouldIgnoreAd("Half") ? 1 : 0;
			}
			Assert.InRange(half, 450, 550);

			// With a coef the skips are spread to exactly 3 in every window of 10.
			for (int window = 0; window < 3; window++)
			{
				// A probability of 0.7 skips 10 × (1 − 0.7) = 3 tries out of 10.
				Assert.Equal(3, Enumerable.Range(0, 10).Count(x => center.ShouldIgnoreAd("Windowed")));
			}
			center.Destroy();
		}

		[Fact]
		public void RulesReloadedOnFetchComplete()
		{
			Rules("""[{ "adID": "Interstitial", "adDelayInSeconds": 100 }]""");
			AdCenter center = new AdCenter(60f);
			int updates = 0;
			center.OnRulesUpdated += () => updates++;
			Assert.True(center.ShouldDelayAd("Interstitial"));

			Rules("""[{ "adID": "Interstitial", "adProbability": 0 }]""");
			// Each change of the rules while the center is alive raises OnRulesUpdated once, and
			// the new block has no delay.
			Assert.Equal(1, updates);
			Assert.False(center.ShouldDelayAd("Interstitial"));
			Assert.True(center.ShouldIgnoreAd("Interstitial"));

			center.Destroy();
			// After Destroy the center keeps its last rules, so neither the event nor the 100 s
			// delay comes back.
			Rules("""[{ "adID": "Interstitial", "adDelayInSeconds": 100 }]""");
			Assert.Equal(1, updates);
			Assert.False(center.ShouldDelayAd("Interstitial"));
		}
	}
}
