// Part of the engine stand-in (replaces UnityEngine's Input, Touch, TouchPhase and KeyCode). The host feeds the
// state with the Set* methods; down/up edges are taken between frames.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 rawPosition;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
		public float pressure;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
		static readonly bool[] buttons = new bool[3], lastButtons = new bool[3];
		static Touch[] current = new Touch[0];
		static Vector2 scroll;
		static string typed = "";

		public static Vector3 mousePosition { get; private set; }
		public static Vector2 mouseScrollDelta { get { return scroll; } }
		public static int touchCount { get { return current.Length; } }
		public static string inputString { get { return typed; } }

		// --- host API ---
		public static void SetMousePosition(Vector3 position) { mousePosition = position; }
		public static void SetMouseButton(int button, bool down) { buttons[button] = down; }
		public static void SetTouches(params Touch[] touches) { current = touches; }
		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
				keys.Add(key);
			else
				keys.Remove(key);
		}
		public static void SetScroll(Vector2 delta) { scroll = delta; }
		public static void SetInputString(string text) { typed = text ?? ""; }

		// --- Unity API ---
		public static Touch GetTouch(int index) { return current[index]; }
		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return buttons[button] && !lastButtons[button]; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }

		// After a frame: edges are taken, the wheel and typed text cleared, ended touches dropped and the others
		// left stationary until the host moves them.
		internal static void EndFrame()
		{
			lastKeys.Clear();
			lastKeys.UnionWith(keys);
			buttons.CopyTo(lastButtons, 0);
			scroll = Vector2.zero;
			typed = "";
			current = current.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
				.Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; return t; }).ToArray();
		}

		internal static void Reset()
		{
			keys.Clear();
			lastKeys.Clear();
			for (int i = 0; i < 3; i++)
				buttons[i] = lastButtons[i] = false;
			current = new Touch[0];
			scroll = Vector2.zero;
			typed = "";
			mousePosition = Vector3.zero;
		}
	}
}
