/*
 * Holds a mutable float range whose bounds default to 0 and 1.
 */
namespace Evrerel
{
	public class FloatRange
	{
		public float Min;
		public float Max = 1;
	}
}
