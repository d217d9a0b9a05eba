namespace Dalmetec {
	/// <summary>
	/// A key holding a value and its polynomial coefficients at a point in time
	/// </summary>
	public struct Key<K> {
		/// <summary>
		/// Coefficients of the cubic Value + Linear*t + Quadratic*t² + Cubic*t³, where t is the
		/// time since this key.
		/// </summary>
		public float Time;
		public K Value;
		public K Linear;
		public K Quadratic;
		public K Cubic;

		public Key(float time, K value, K linear, K quadratic, K cubic) {
			Time = time;
			Value = value;
			Linear = linear;
			Quadratic = quadratic;
			Cubic = cubic;
		}
	}
}
