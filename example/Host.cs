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
			for (int i = 0; i < count && !Quit; i++)
			{
				Player.Frame();
			}
		}

		public void Wait(float seconds)
		{
			Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime)));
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
				case "quit":
					Application.Quit();
					return true;
				default:
					output.WriteLine("unknown command: " + line);
					return false;
			}
		}

		private static float F(string s)
		{
			return float.Parse(s, CultureInfo.InvariantCulture);
		}
	}
}
