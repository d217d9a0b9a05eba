namespace Dalmetec {
	/// <summary>
	/// A key holding a value at a point in time
	/// </summary>
	public struct SimpleKey<K> {
		/// <summary>
		/// Seconds on the envelope's time axis; envelopes expect keys sorted by this value.
		/// </summary>
		public float Time;
		public K Value;

		public SimpleKey(float time, K value) {
			Time = time;
			Value = value;
		}
	}
}
