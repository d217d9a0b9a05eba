using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// The time machine's spinner: a strip the finger drags up and down. Dragging turns the value
	/// of valueProvider by one unit per repeat_height points, down for more, up for less; a fling
	/// leaves it spinning at half the release speed until it is stopped or held at a limit.
	/// </summary>
	public class Spinner : Control
	{
		public float repeat_height = 80f;

		public IValueProvider valueProvider;

		/// <summary>Points of drag per value unit.</summary>
		float sliderScale = 1f;

		/// <summary>Spin speed in points per second, positive upwards.</summary>
		float sliderSpeed;

		public override void Awake()
		{
			base.Awake();
			MouseControl = true;
		}

		/// <summary>Value change per second of the current spin.</summary>
		public double getJDPerSec()
		{
			return -sliderSpeed / sliderScale;
		}

		public void Stop()
		{
			sliderSpeed = 0f;
		}

		/// <summary>Sets the value one repeat_height of drag turns; a spin keeps its value speed.</summary>
		public void SetUnit(double unit)
		{
			float scale = (float)(repeat_height / unit);
			sliderSpeed *= scale / sliderScale;
			sliderScale = scale;
		}

		void Spin(float delta)
		{
			// The provider answers true when it held the value at a limit: the spin ends there.
			if (valueProvider != null && valueProvider.UpdateValue(valueProvider.GetValue() - delta / sliderScale))
				sliderSpeed = 0f;
		}

		public override void OnMove(Vector2 pos, Vector2 deltaPos)
		{
			sliderSpeed = 0f;
			Spin(deltaPos.y / PixelScale);
		}

		public override void OnSlide(Vector2 pos, Vector2 deltaPos, float deltaTime)
		{
			sliderSpeed = deltaPos.y / PixelScale / (2f * deltaTime);
		}
	}
}
