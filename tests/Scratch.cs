using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
	public class Scratch
	{
		readonly ITestOutputHelper log;
		public Scratch(ITestOutputHelper log) { this.log = log; }

		[Fact]
		public void Explore()
		{
			Player.Reset();
			Debug.unityLogger.logEnabled = false;
			var host = new Host(TextWriter.Null);
			host.Start();
			host.Wait(5.5f);
			var ss = SolarSystem.Instance; var cm = ss.SolarCameraManager;
			Planet sat = ss.AllPlanets.First(p => p.name == "sat20580");
			Application.logMessageReceived += (t, st, ty) => { if (ty == LogType.Exception) log.WriteLine(t + " " + st); };
			ss.SetSelectedPlanet(sat, true, false);
			for (int i = 0; i < 240; i++)
			{
				Player.Frame();
				if (i % 20 == 0 || float.IsNaN(cm.Distance)) log.WriteLine(i + " dist " + cm.Distance + " pos " + sat.LastPosition + " min " + cm.MinDistance + " pending " + SolarSystem.CameraAnimatorPending);
				if (float.IsNaN(cm.Distance)) break;
			}
			for (int i = 0; i < 30; i++) { Fingers.Wheel(-3); Fingers.Wait(0.3f); log.WriteLine("wheel dist " + cm.Distance + " max " + cm.MaxDistance + " moon " + ss.AllPlanets.First(p => p.name == "moon").Hud.HudPosition + " sat " + sat.Hud.HudPosition); }
		}
	}
}
