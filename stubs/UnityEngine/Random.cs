// Part of the engine stand-in (replaces UnityEngine's Random), backed by System.Random.
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random _random = new System.Random();

		public static void InitState(int seed)
		{
			_random = new System.Random(seed);
		}

		// 0 and 1 both inclusive, as in the engine.
		public static float value { get { return (float)(_random.Next(0, 16777217) / 16777216.0); } }

		public static float Range(float minInclusive, float maxInclusive)
		{
			return minInclusive + (maxInclusive - minInclusive) * value;
		}

		public static int Range(int minInclusive, int maxExclusive)
		{
			return maxExclusive > minInclusive ? _random.Next(minInclusive, maxExclusive) : minInclusive;
		}

		public static Quaternion rotation
		{
			get
			{
				Quaternion q = new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				return q.normalized;
			}
		}
	}
}
