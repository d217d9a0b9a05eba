// The host's part of the start: scenes, screen, the player loop and the input commands.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
	public class Host
	{
		public const float FrameTime = 1f / 60f;
		private readonly TextWriter output;

		public Host(TextWriter output)
		{
			this.output = output;
		}

		/// <summary>Builds the main scene when the loader asks for it.</summary>
		public System.Action BuildMainScene = Scenes.BuildMain;

		/// <summary>Whether frames stop once the app has asked to quit; tests go on behind the licence refusal.</summary>
		public bool StopAtQuit = true;

		public bool Quit
		{
			get { return Player.QuitRequested; }
		}

		/// <summary>Registers the scenes, sets the screen and loads the loader scene, as the device starts the app.</summary>
		public void Start(int width = 1280, int height = 720)
		{
			Player.Boot();
			Screen.SetResolution(width, height, true);
			SceneManager.RegisterScene("RunApplication", Scenes.BuildLoader);
			SceneManager.RegisterScene("Solar Walk", () => BuildMainScene());
			SceneManager.LoadScene("RunApplication", LoadSceneMode.Single);
			Frames(1);
		}

		public void Frames(int count)
		{
			for (int i = 0; i < count && !(Quit && StopAtQuit); i++)
			{
				Player.Frame();
			}
		}

		private static int FramesOf(float seconds)
		{
			return Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
		}

		public void Wait(float seconds)
		{
			Frames(FramesOf(seconds));
		}

		/// <summary>Runs one command line; returns false for an unknown command.</summary>
		public bool Execute(string line)
		{
			string[] p = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (p.Length == 0 || p[0].StartsWith("#"))
			{
				return true;
			}
			switch (p[0])
			{
				case "wait":
					Wait(F(p[1]));
					return true;
				case "tap":
					Touches(new[] { V(p[1], p[2]) }, new[] { V(p[1], p[2]) }, FrameTime);
					return true;
				case "drag":
					if (p.Length > 6)
					{
						MouseDrag(V(p[1], p[2]), V(p[3], p[4]), F(p[5]), p[6]);
					}
					else
					{
						Touches(new[] { V(p[1], p[2]) }, new[] { V(p[3], p[4]) }, F(p[5]));
					}
					return true;
				case "pinch":
					Pinch(V(p[1], p[2]), F(p[3]), p.Length > 4 ? F(p[4]) : 0, p.Length > 6 ? V(p[5], p[6]) : Vector2.zero);
					return true;
				case "wheel":
					Input.SetMousePosition(new Vector3(Screen.width / 2, Screen.height / 2, 0));
					Input.SetScroll(new Vector2(0, F(p[1])));
					Frames(1);
					return true;
				case "key":
					KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), p[1], true);
					Input.SetKey(key, true);
					Frames(1);
					Input.SetKey(key, false);
					Frames(1);
					return true;
				case "type":
					Input.SetInputString(line.Trim().Substring(4).Trim());
					Frames(1);
					return true;
				case "screen":
					PrintScreen();
					return true;
				case "rotate":
					Screen.SetResolution(Screen.height, Screen.width, true);
					Frames(1);
					return true;
				case "display":
					if (p[1] == "off")
					{
						Display.Disconnect();
					}
					else
					{
						Display.Connect((int)F(p[1]), (int)F(p[2]));
					}
					Frames(1);
					return true;
				case "quit":
					Application.Quit();
					return true;
				default:
					output.WriteLine("unknown command: " + line);
					return false;
			}
		}

		/// <summary>Fingers from their start to their end positions over the time, then lifted.</summary>
		private void Touches(Vector2[] from, Vector2[] to, float seconds)
		{
			int frames = FramesOf(seconds);
			Vector2[] last = (Vector2[])from.Clone();
			for (int f = 0; f <= frames + 1; f++)
			{
				Touch[] touches = new Touch[from.Length];
				for (int i = 0; i < from.Length; i++)
				{
					Vector2 position = Vector2.Lerp(from[i], to[i], Mathf.Min(f, frames) / (float)frames);
					TouchPhase phase = f == 0 ? TouchPhase.Began : f > frames ? TouchPhase.Ended : TouchPhase.Moved;
					touches[i] = new Touch { fingerId = i, position = position, rawPosition = position, deltaPosition = position - last[i],
						deltaTime = FrameTime, phase = phase, tapCount = 1 };
					last[i] = position;
				}
				Input.SetTouches(touches);
				Frames(1);
			}
			Input.SetTouches();
		}

		/// <summary>Two fingers around the centre: apart by the factor, turned by the degrees, moved by the offset.</summary>
		private void Pinch(Vector2 centre, float factor, float degrees, Vector2 offset)
		{
			Vector2 half = new Vector2(100, 0);
			Vector2 turned = (Vector2)(Quaternion.Euler(0, 0, degrees) * half) * factor;
			Touches(new[] { centre - half, centre + half }, new[] { centre + offset - turned, centre + offset + turned }, 0.5f);
		}

		/// <summary>A mouse drag with the left button, the right button, or the left button with Alt or Ctrl held.</summary>
		private void MouseDrag(Vector2 from, Vector2 to, float seconds, string how)
		{
			int button = how == "right" ? 1 : 0;
			KeyCode modifier = how == "alt" ? KeyCode.LeftAlt : how == "ctrl" ? KeyCode.LeftControl : KeyCode.None;
			Input.SetKey(modifier, true);
			int frames = FramesOf(seconds);
			for (int f = 0; f <= frames; f++)
			{
				Input.SetMousePosition(Vector2.Lerp(from, to, f / (float)frames));
				Input.SetMouseButton(button, true);
				Frames(1);
			}
			Input.SetMouseButton(button, false);
			Frames(1);
			Input.SetKey(modifier, false);
		}

		/// <summary>The renderer's stand-in: each visible text and button with its screen rectangle.</summary>
		public void PrintScreen()
		{
			output.WriteLine("screen " + Screen.width + "x" + Screen.height);
			foreach (Evrerel.Interface.Control c in Evrerel.Interface.MouseManager.Controls)
			{
				Evrerel.Interface.SpriteText text = c as Evrerel.Interface.SpriteText;
				if (!c.Visible || (text == null && !(c is Evrerel.Interface.Button)))
				{
					continue;
				}
				Rect r = c.ScreenRect;
				output.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0} {1} [{2:0} {3:0} {4:0} {5:0}]",
					text != null ? "text" : "button", text != null ? "\"" + text.Text + "\"" : c.name, r.x, r.y, r.width, r.height));
			}
		}

		private static Vector2 V(string x, string y)
		{
			return new Vector2(F(x), F(y));
		}

		private static float F(string s)
		{
			return float.Parse(s, CultureInfo.InvariantCulture);
		}
	}
}
