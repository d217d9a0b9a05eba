using System;

namespace Evrerel.MathLib
{
	/// <summary>
	/// A float moved to a target over a set time along a curve. While idle its value is the target.
	/// The update that reaches the target leaves it processing, so a reader that takes Current
	/// only while Processing sees the exact target; the next update ends it and calls OnFinish.
	/// </summary>
	public class AnimatedFloat
	{
		public float target;

		/// <summary>Called when an animation ends; one of no duration ends at the next update.</summary>
		public Action OnFinish;

		float start;
		float duration;
		float elapsed;
		Curve curve;

		public bool Processing { get; private set; }

		public float Current
		{
			get
			{
				if (!Processing || elapsed >= duration)
					return target;
				float t = elapsed / duration;
				if (curve == Curve.NonLinear)
					t = Smooth(t);
				return start + (target - start) * t;
			}
		}

		/// <summary>The smooth step 3t² - 2t³ from 0 to 1.</summary>
		public static float Smooth(float t)
		{
			return t * t * (3 - 2 * t);
		}

		/// <summary>Animates from `from` to `to` in `time` seconds; jumps there when time is 0.</summary>
		public void StartAnimation(float to, float from, Curve curve, float time)
		{
			target = to;
			start = from;
			this.curve = curve;
			duration = time;
			elapsed = 0;
			Processing = true;
		}

		/// <summary>Stops where it is; the value stays at the current point.</summary>
		public void StopAnimation()
		{
			target = Current;
			Processing = false;
		}

		public void Update(float dt)
		{
			if (!Processing)
				return;
			if (elapsed < duration)
			{
				elapsed = Math.Min(elapsed + dt, duration);
				return;
			}
			Processing = false;
			if (OnFinish != null)
				OnFinish();
		}
	}
}
