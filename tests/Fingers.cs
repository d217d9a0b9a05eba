using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evrerel.Interface;
using Example;
using UnityEngine;

namespace Tests
{
	/// <summary>The example host's input commands, going on behind the licence refusal.</summary>
	static class Fingers
	{
		static readonly Host host = new Host(TextWriter.Null) { StopAtQuit = false };

		static string N(float v)
		{
			return v.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		static string P(Vector2 v)
		{
			return N(v.x) + " " + N(v.y);
		}

		/// <summary>
		/// Starts the main scene on a reset player, as the device starts the app, and runs the frames of
		/// `wait` seconds. `prepare` runs on the reset player before the host starts.
		/// </summary>
		public static void StartMain(float wait, Action prepare = null)
		{
			Player.Reset();
			Debug.unityLogger.logEnabled = false;
			prepare?.Invoke();
			new Host(TextWriter.Null).Start();
			Wait(wait);
		}

		public static void Wait(float seconds)
		{
			host.Wait(seconds);
		}

		/// <summary>The visible control of that name, or null.</summary>
		public static Control Shown(string name)
		{
			return MouseManager.Controls.FirstOrDefault(c => c.name == name && c.Visible);
		}

		public static void Tap(Vector2 at)
		{
			host.Execute("tap " + P(at));
		}

		public static void Tap(Control c)
		{
			Tap(c.ScreenRect.center);
		}

		public static void Drag(Vector2 from, Vector2 to, float seconds)
		{
			host.Execute("drag " + P(from) + " " + P(to) + " " + N(seconds));
		}

		public static void Pinch(Vector2 centre, float factor, float degrees = 0, Vector2 offset = default(Vector2))
		{
			host.Execute("pinch " + P(centre) + " " + N(factor) + " " + N(degrees) + " " + P(offset));
		}

		public static void Wheel(float delta)
		{
			host.Execute("wheel " + N(delta));
		}

		public static void MouseDrag(Vector2 from, Vector2 to, float seconds, string how)
		{
			host.Execute("drag " + P(from) + " " + P(to) + " " + N(seconds) + " " + how);
		}

		/// <summary>The key pressed for a frame and released for one.</summary>
		public static void Key(KeyCode key)
		{
			host.Execute("key " + key);
		}
	}

	/// <summary>
	/// The lines logged through Application.logMessageReceived from its making to its disposal:
	/// the text, or what `format` makes of the text and its type.
	/// </summary>
	sealed class LogLines : List<string>, IDisposable
	{
		readonly Func<string, LogType, string> format;

		public LogLines(Func<string, LogType, string> format = null)
		{
			this.format = format ?? ((text, type) => text);
			Application.logMessageReceived += Record;
		}

		void Record(string text, string stackTrace, LogType type)
		{
			Add(format(text, type));
		}

		public void Dispose()
		{
			Application.logMessageReceived -= Record;
		}
	}
}
