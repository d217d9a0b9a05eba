using UnityEngine;

namespace Dalmetec
{
	/// <summary>A component whose channel follows a curve.</summary>
	public interface AnimateComponent
	{
		void Bind(AnimateChannel channel, AnimationCurve curve);
	}
}
