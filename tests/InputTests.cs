using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evrerel.Interface;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Touch, mouse and key jobs of the 3D view, from input given as the example's host gives it,
	/// through MouseManager and SolarSystem's handlers.
	/// </summary>
	public class InputTests
	{
		static SolarSystem Solar { get { return SolarSystem.Instance; } }
		static CameraManager Cam { get { return SolarSystem.Instance.SolarCameraManager; } }
		static Vector2 Centre { get { return new Vector2(Screen.width / 2, Screen.height / 2); } }

		/// <summary>Starts the app and waits out its 5 s fly-in to the Earth.</summary>
		static void Start()
		{
			Fingers.StartMain(5.5f);
			Assert.False(SolarSystem.CameraAnimatorPending);
		}

		static string Caption()
		{
			return GameObject.Find("BottomDynamicButton").GetComponent<DynamicLabel>().Caption;
		}

		/// <summary>Where the body's HUD marker is on the screen.</summary>
		static Vector2 OnScreen(Planet p)
		{
			return (Vector2)p.Hud.HudPosition + Centre;
		}

		/// <summary>
		/// Taps a body of the kind that a tap at its marker would pick (on screen, nearest marker,
		/// no nearer body in front), zooming out a wheel step at a time until there is one.
		/// </summary>
		static Planet TapBody(Func<Planet, bool> kind)
		{
			for (int step = 0; step < 30; step++)
			{
				Vector3 eye = Cam.MainCameraTransform.position;
				foreach (Planet p in Solar.AllPlanets.Where(kind).OrderBy(p => p.Hud != null ? p.Hud.HudPosition.z : 0))
				{
					if (p == SolarSystem.CurrentPlanet || p.Hud == null || p.Hud.HudPosition.z <= 0)
						continue;
					Vector2 at = OnScreen(p);
					Planet closest = null;
					float distance = 1e10f;
					Solar.sun.FindClosest(at - Centre, ref closest, ref distance);
					Ray ray = Cam.MainCamera.ScreenPointToRay(at);
					RaycastHit hit = new RaycastHit();
					if (closest != p || at.x < 80 || at.y < 80 || at.x > Screen.width - 80 || at.y > Screen.height - 80
						|| Solar.AllPlanets.Any(o => o != p && o.ColliderHitTest(ray, ref hit)
							&& Vector3.Distance(o.LastPosition, eye) < Vector3.Distance(p.LastPosition, eye)))
						continue;
					Fingers.Tap(at);
					return p;
				}
				Fingers.Wheel(-3);
				Fingers.Wait(0.3f);
			}
			return null;
		}

		[Fact]
		public void TappingABodyOrAStarLabelSelectsItAndTheCaptionNamesIt()
		{
			Start();
			Func<Planet, bool>[] kinds =
			{
				p => p.IsArtificialSatellite,
				p => p.ParentPlanet == Solar.earth && !p.IsArtificialSatellite,
				p => p.ParentPlanet == Solar.sun && p != Solar.earth,
			};
			foreach (Func<Planet, bool> kind in kinds)
			{
				Planet picked = TapBody(kind);
				Assert.True(picked != null, "nothing to tap of kind " + Array.IndexOf(kinds, kind) + " from " + SolarSystem.CurrentPlanet.name + " at " + Cam.Distance);
				Assert.Same(picked, SolarSystem.CurrentPlanet);
				Assert.True(SolarSystem.CameraAnimatorPending);
				Fingers.Wait(3.5f);
				Assert.Equal(picked.Title, Caption());
				// The camera has flown there: the body is in the middle of the screen.
				Assert.True(((Vector2)picked.Hud.HudPosition).magnitude < 2, picked.name + " at " + picked.Hud.HudPosition);
			}

			// Far out, the star labels show; a tap by one picks its star.
			while (Cam.MainCameraTransform.position.magnitude < 1e9f)
			{
				Fingers.Wheel(-20);
				Fingers.Wait(0.3f);
			}
			Fingers.Wait(3);
			StarLabel label = UnityEngine.Object.FindObjectsOfType<StarLabel>()
				.Where(l => l.gameObject.activeInHierarchy && l.Hide != 0)
				.Select(l => new { l, at = (Vector2)Cam.StarLabelCamera.WorldToScreenPoint(l.transform.position) })
				.Where(x => x.at.x > 80 && x.at.y > 80 && x.at.x < Screen.width - 80 && x.at.y < Screen.height - 80 && (x.at - Centre).magnitude > 60)
				.Select(x => x.l).FirstOrDefault();
			Assert.NotNull(label);
			Fingers.Tap(Cam.StarLabelCamera.WorldToScreenPoint(label.transform.position));
			Assert.True(SolarSystem.CurrentPlanet.IsStar);
			Fingers.Wait(1);
			Assert.Equal(label.Text, Caption());

			// An empty caption set while a change still runs stays empty.
			DynamicLabel caption = GameObject.Find("BottomDynamicButton").GetComponent<DynamicLabel>();
			caption.Caption = "Mars";
			Fingers.Wait(0.1f);
			caption.Caption = string.Empty;
			Fingers.Wait(2);
			Assert.Equal(string.Empty, Caption());
		}

		/// <summary>The angle in degrees the camera has turned about the selected body since `from`.</summary>
		static float Turned(Vector3 from)
		{
			return Vector3.Angle(from, Cam.MainPosition - SolarSystem.CurrentPlanet.LastPosition);
		}

		[Fact]
		public void DragOrbitsTheViewAFlingKeepsItTurningAndTapsHideAndShowTheControls()
		{
			Start();
			Vector3 before = Cam.MainPosition - Solar.earth.LastPosition;
			float distance = Cam.Distance;
			// A slow drag turns the view and stops with the finger.
			Fingers.Drag(Centre, Centre + new Vector2(40, 0), 1);
			Fingers.Wait(0.5f);
			Assert.InRange(Turned(before), 1, 20);
			Assert.Equal(distance, Cam.Distance, 1);
			before = Cam.MainPosition - Solar.earth.LastPosition;
			Fingers.Wait(1);
			Assert.True(Turned(before) < 0.05f);
			// A fling goes on turning after the finger has left.
			Fingers.Drag(Centre, Centre + new Vector2(300, 0), 0.25f);
			before = Cam.MainPosition - Solar.earth.LastPosition;
			Fingers.Wait(1);
			Assert.True(Turned(before) > 1);

			// A tap where nothing is hides the controls; the next touch brings them back.
			Button search = GameObject.Find("SearchButton").GetComponent<Button>();
			Vector2 empty = new[] { 200, 1080 }.SelectMany(x => new[] { 200, 520 }, (x, y) => new Vector2(x, y)).First(p =>
			{
				Planet closest = null;
				float d = 1e10f;
				Solar.sun.FindClosest(p - Centre, ref closest, ref d);
				RaycastHit hit = new RaycastHit();
				Ray ray = Cam.MainCamera.ScreenPointToRay(p);
				return closest == null && !Solar.AllPlanets.Any(o => o.ColliderHitTest(ray, ref hit));
			});
			Fingers.Tap(empty);
			Fingers.Wait(1);
			Assert.False(search.Visible);
			Assert.NotSame(search, MouseManager.HitTest(search.ScreenRect.center));
			Fingers.Tap(empty);
			Fingers.Wait(1);
			Assert.True(search.Visible);
			Assert.Same(search, MouseManager.HitTest(search.ScreenRect.center));
		}

		[Fact]
		public void PinchAndWheelZoomWithinTheDistanceLimits()
		{
			Start();
			float distance = Cam.Distance;
			Fingers.Pinch(Centre, 2);
			Fingers.Wait(0.5f);
			Assert.True(Cam.Distance < distance * 0.9f);
			distance = Cam.Distance;
			Fingers.Pinch(Centre, 0.5f);
			Fingers.Wait(0.5f);
			Assert.True(Cam.Distance > distance * 1.1f);
			distance = Cam.Distance;
			Fingers.Wheel(3);
			Fingers.Wait(0.5f);
			Assert.True(Cam.Distance < distance * 0.95f);

			// However far the wheel turns, the distance stays within the limits, bar a give that springs back.
			for (int i = 0; i < 15; i++)
			{
				Fingers.Wheel(5);
				Fingers.Wait(0.2f);
				Assert.True(Cam.Distance >= Cam.MinDistance * 0.97f);
			}
			Fingers.Wait(2);
			Assert.Equal(1, Cam.Distance / Cam.MinDistance, 2);
			for (int i = 0; i < 20; i++)
			{
				Fingers.Wheel(-20);
				Fingers.Wait(0.2f);
				Assert.True(Cam.Distance <= Cam.MaxDistance * 1.4f);
			}
			Fingers.Wait(4);
			Assert.Equal(1, Cam.Distance / Cam.MaxDistance, 2);
		}

		[Fact]
		public void TwoFingersPanOrRollMouseDragsDoTheSameAndTheTargetButtonRecentres()
		{
			Start();
			float distance = Cam.Distance;
			// Two fingers moving together tilt the view off the body; the distance stays.
			Fingers.Pinch(Centre, 1, 0, new Vector2(0, 150));
			Fingers.Wait(0.5f);
			Assert.True(((Vector2)Solar.earth.Hud.HudPosition).magnitude > 20);
			Assert.Equal(distance, Cam.Distance, 1);
			// A twist rolls the view about the body.
			Vector3 up = Cam.MainUp;
			Fingers.Pinch(Centre, 1, 40);
			Fingers.Wait(0.5f);
			Assert.True(Vector3.Angle(up, Cam.MainUp) > 10);
			Assert.Equal(distance, Cam.Distance, 1);

			// Right drag and Alt drag pan, Ctrl drag around the centre rolls.
			foreach (string how in new[] { "right", "alt", "ctrl" })
			{
				Quaternion look = Cam.MainCameraTransform.rotation;
				up = Cam.MainUp;
				Fingers.MouseDrag(Centre + new Vector2(200, 0), Centre + new Vector2(200, 100), 0.5f, how);
				Fingers.Wait(0.7f);
				Assert.True(Quaternion.Angle(look, Cam.MainCameraTransform.rotation) > 1, how);
				Assert.True((Vector3.Angle(up, Cam.MainUp) > 2) == (how == "ctrl"), how);
				Assert.Equal(distance, Cam.Distance, 1);
			}

			// The caption's target button flies back to the body's own framing.
			Fingers.Wheel(5);
			Fingers.Wait(0.5f);
			Assert.True(Cam.Distance < distance * 0.9f);
			Fingers.Tap(GameObject.Find("TargetButton").GetComponent<Button>().ScreenRect.center);
			Assert.True(SolarSystem.CameraAnimatorPending);
			Fingers.Wait(3);
			Assert.True(((Vector2)Solar.earth.Hud.HudPosition).magnitude < 2);
			Assert.Equal(distance, Cam.Distance, 1);
		}

		[Fact]
		public void BackKeyClosesThePanelThenQuitsAndTurningTheScreenRescalesTheView()
		{
			Start();
			Host host = new Host(TextWriter.Null);
			PanelManager panels = GameObject.Find("PanelManager").GetComponent<PanelManager>();
			Rect search = GameObject.Find("SearchButton").GetComponent<Button>().ScreenRect;
			host.Execute(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", search.center.x, search.center.y));
			host.Wait(1);
			Assert.True(panels.IsAnyOpened);
			host.Execute("key Escape");
			host.Wait(1);
			Assert.False(panels.IsAnyOpened);
			Assert.False(host.Quit);

			float distance = Cam.Distance;
			host.Execute("rotate");
			host.Wait(0.2f);
			Assert.Equal(distance * 1280 / 720, Cam.Distance, 0);
			Matrix4x4 projection = Cam.MainCamera.projectionMatrix;
			Assert.Equal(720f / 1280f, projection.m11 / projection.m00, 3);
			Rect menu = GameObject.Find("MenuButton").GetComponent<Button>().ScreenRect;
			Assert.Equal(720 - 8, menu.xMax, 0);

			host.Execute("key Escape");
			Assert.True(host.Quit);
		}

		/// <summary>A full-screen control that notes the callbacks MouseManager gives it.</summary>
		class Recorder : Control
		{
			public readonly List<string> Calls = new List<string>();
			public override void OnBegin(Vector2 pos) { Calls.Add("begin"); }
			public override void OnClick(Vector2 clickPos) { Calls.Add("click"); }
			public override void OnMove(Vector2 pos, Vector2 deltaPos) { Calls.Add("move"); }
			public override void OnMove2(Vector2[] pos, Vector2[] deltaPos) { Calls.Add("move2"); }
			public override void OnMoveRight(Vector2 pos, Vector2 delta) { Calls.Add("right"); }
			public override void OnSlide(Vector2 pos, Vector2 deltaPos, float deltaTime) { Calls.Add("slide"); }
			public override void OnWheel(float dy) { Calls.Add("wheel"); }
			public override void OnEnd() { Calls.Add("end"); }

			void Update()
			{
				Layout(null);
				MouseManager.Update();
			}
		}

		[Fact]
		public void MouseManagerTellsTapsFromDragsFlingsFromStopsAndOneFingerFromTwo()
		{
			Player.Reset();
			Debug.unityLogger.logEnabled = false;
			Screen.SetResolution(1280, 720, true);
			Recorder view = new GameObject("View").AddComponent<Recorder>();
			view.MouseControl = true;
			Player.Frame();
			Vector2 at = new Vector2(400, 300);
			Func<Action, string> gesture = input =>
			{
				view.Calls.Clear();
				input();
				return string.Join(" ", view.Calls.Distinct());
			};
			Assert.Equal("begin click end", gesture(() => Fingers.Tap(at)));
			// A wobble under 10 points is still a tap; a press held past half a second is none.
			Assert.Equal("begin click end", gesture(() => Fingers.Drag(at, at + new Vector2(6, 0), 0.2f)));
			Assert.Equal("begin end", gesture(() => Fingers.Drag(at, at, 0.7f)));
			// A drag that slows under 50 points a second stops; a fast one slides on.
			Assert.Equal("begin move end", gesture(() => Fingers.Drag(at, at + new Vector2(40, 0), 1)));
			Assert.Equal("begin move slide end", gesture(() => Fingers.Drag(at, at + new Vector2(300, 0), 0.25f)));
			// Two fingers move together, never one, and do not slide.
			Assert.Equal("begin move2 end", gesture(() => Fingers.Pinch(at, 2, 30, new Vector2(200, 0))));
			Assert.Equal("begin right end", gesture(() => Fingers.MouseDrag(at, at + new Vector2(50, 0), 0.3f, "right")));
			Assert.Equal("wheel", gesture(() => Fingers.Wheel(1)));
		}
	}
}
