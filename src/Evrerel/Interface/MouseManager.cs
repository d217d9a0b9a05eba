using System.Collections.Generic;
using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// Turns mouse and touch input into control callbacks. Enabled controls register themselves;
	/// a press goes to the topmost visible control with MouseControl under it, which then gets the
	/// whole gesture: OnBegin, OnMove (one finger or left button), OnMove2 (two fingers: pinch, pan
	/// and twist are told apart by the control), OnClick for a short press that hardly moved,
	/// OnSlide when released while moving, then OnEnd. The right button drags with OnMoveRight;
	/// the wheel goes to the control under the pointer.
	/// </summary>
	public static class MouseManager
	{
		/// <summary>Longest press that still counts as a tap, in seconds.</summary>
		const float TapTime = 0.5f;
		/// <summary>Farthest a tap may move, in points.</summary>
		const float TapDistance = 10f;
		/// <summary>Time over which the release speed of a fling is measured, in seconds.</summary>
		const float SlideWindow = 0.1f;
		/// <summary>Slowest release that still flings, in points per second.</summary>
		const float SlideSpeed = 50f;

		static readonly List<Control> controls = new List<Control>();

		static Control target;
		static bool pressed;
		static bool moved;
		static bool usedTwoFingers;
		static Vector2 startPos;
		static float startTime;
		static Vector2 lastPos;
		static readonly List<KeyValuePair<float, Vector2>> samples = new List<KeyValuePair<float, Vector2>>();

		static bool touching;
		static int primaryFinger;
		static int twoFingerIds = -1;
		static Vector2[] twoFingerPos;

		static Control rightTarget;
		static Vector2 rightLastPos;

		/// <summary>The enabled controls, in the order they were enabled.</summary>
		public static IList<Control> Controls
		{
			get { return controls.AsReadOnly(); }
		}

		public static void Register(Control control)
		{
			if (!controls.Contains(control))
				controls.Add(control);
		}

		public static void Unregister(Control control)
		{
			controls.Remove(control);
		}

		public static void UnregisterAll()
		{
			controls.Clear();
			target = null;
			rightTarget = null;
			pressed = false;
			touching = false;
		}

		/// <summary>
		/// The control that takes a touch at a screen point: visible, MouseControl set, its laid-out
		/// rectangle holding the point; drawn by the deepest camera, then, under one root, the one
		/// drawn last (children over their parent, later siblings over earlier ones), else the
		/// deepest in the hierarchy, then the last enabled.
		/// </summary>
		public static Control HitTest(Vector2 pos)
		{
			Control best = null;
			float bestDepth = 0;
			int bestLevel = 0;
			foreach (Control c in controls)
			{
				if (c == null || !c.MouseControl || !c.Visible || !c.ScreenRect.Contains(pos))
					continue;
				Camera cam = c.RenderingCamera();
				float depth = cam != null ? cam.depth : float.MinValue;
				int level = 0;
				for (Transform t = c.transform.parent; t != null; t = t.parent)
					++level;
				bool over = best != null && c.transform.root == best.transform.root ? DrawnOver(c.transform, best.transform) : level >= bestLevel;
				if (best == null || depth > bestDepth || (depth == bestDepth && over))
				{
					best = c;
					bestDepth = depth;
					bestLevel = level;
				}
			}
			return best;
		}

		/// <summary>True when a comes after b in the drawing order of their common root.</summary>
		static bool DrawnOver(Transform a, Transform b)
		{
			List<int> pa = SiblingPath(a);
			List<int> pb = SiblingPath(b);
			for (int i = 0; i < pa.Count && i < pb.Count; ++i)
			{
				if (pa[i] != pb[i])
					return pa[i] > pb[i];
			}
			return pa.Count > pb.Count;
		}

		static List<int> SiblingPath(Transform t)
		{
			List<int> path = new List<int>();
			for (; t.parent != null; t = t.parent)
				path.Insert(0, t.GetSiblingIndex());
			return path;
		}

		public static void Update()
		{
			if (Input.touchCount > 0 || touching)
				UpdateTouches();
			else
				UpdateMouse();
		}

		static void UpdateMouse()
		{
			Vector2 pos = Input.mousePosition;

			if (Input.GetMouseButtonDown(0) && !pressed)
				Begin(pos);
			else if (pressed && Input.GetMouseButton(0))
				Move(pos);
			if (pressed && !Input.GetMouseButton(0))
				End(pos);

			if (Input.GetMouseButtonDown(1))
			{
				rightTarget = HitTest(pos);
				rightLastPos = pos;
				if (rightTarget != null)
					rightTarget.OnBegin(pos);
			}
			else if (rightTarget != null && Input.GetMouseButton(1))
			{
				if (pos != rightLastPos)
					rightTarget.OnMoveRight(pos, pos - rightLastPos);
				rightLastPos = pos;
			}
			if (!Input.GetMouseButton(1) && rightTarget != null)
			{
				Control c = rightTarget;
				rightTarget = null;
				c.OnEnd();
			}

			float wheel = Input.mouseScrollDelta.y;
			if (wheel != 0)
			{
				Control c = HitTest(pos);
				if (c != null)
					c.OnWheel(wheel);
			}
		}

		static readonly List<Touch> down = new List<Touch>();

		static void UpdateTouches()
		{
			down.Clear();
			Vector2 releasePos = lastPos;
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch t = Input.GetTouch(i);
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				{
					if (t.fingerId == primaryFinger)
						releasePos = t.position;
				}
				else
					down.Add(t);
			}

			if (!touching)
			{
				if (down.Count == 0)
					return;
				touching = true;
				primaryFinger = down[0].fingerId;
				twoFingerIds = -1;
				Begin(down[0].position);
			}

			if (down.Count == 0)
			{
				touching = false;
				End(releasePos);
				return;
			}

			if (down.Count >= 2)
			{
				usedTwoFingers = true;
				moved = true;
				int ids = down[0].fingerId * 1000 + down[1].fingerId;
				Vector2[] pos = new Vector2[] { down[0].position, down[1].position };
				if (ids == twoFingerIds)
				{
					Vector2[] delta = new Vector2[] { pos[0] - twoFingerPos[0], pos[1] - twoFingerPos[1] };
					if ((delta[0] != Vector2.zero || delta[1] != Vector2.zero) && target != null)
						target.OnMove2(pos, delta);
				}
				twoFingerIds = ids;
				twoFingerPos = pos;
				return;
			}

			// One finger down: follow it, restarting the track when it is another finger or when
			// it is left over from two.
			Touch one = down[0];
			if (one.fingerId != primaryFinger || twoFingerIds != -1)
			{
				primaryFinger = one.fingerId;
				lastPos = one.position;
				samples.Clear();
			}
			twoFingerIds = -1;
			Move(one.position);
		}

		static void Begin(Vector2 pos)
		{
			target = HitTest(pos);
			pressed = true;
			moved = false;
			usedTwoFingers = false;
			startPos = pos;
			lastPos = pos;
			startTime = Time.time;
			samples.Clear();
			samples.Add(new KeyValuePair<float, Vector2>(Time.time, pos));
			if (target != null)
				target.OnBegin(pos);
		}

		static void Move(Vector2 pos)
		{
			samples.Add(new KeyValuePair<float, Vector2>(Time.time, pos));
			while (samples.Count > 2 && Time.time - samples[1].Key >= SlideWindow)
				samples.RemoveAt(0);

			if (!moved && (pos - startPos).magnitude > TapDistance * Control.ScreenPixelScale)
				moved = true;
			if (moved && pos != lastPos)
			{
				Vector2 delta = pos - lastPos;
				lastPos = pos;
				if (target != null)
					target.OnMove(pos, delta);
			}
		}

		static void End(Vector2 pos)
		{
			pressed = false;
			Control c = target;
			target = null;
			if (c == null)
				return;

			if (!moved && Time.time - startTime <= TapTime)
			{
				c.OnClick(pos);
			}
			else if (moved && !usedTwoFingers && samples.Count > 0)
			{
				KeyValuePair<float, Vector2> from = samples[0];
				float dt = Time.time - from.Key;
				Vector2 delta = pos - from.Value;
				if (dt > 0 && delta.magnitude / dt > SlideSpeed * Control.ScreenPixelScale)
					c.OnSlide(pos, delta, dt);
			}
			c.OnEnd();
		}
	}
}
