namespace Dalmetec {
	/// <summary>
	/// A key holding a value and its in and out tangents at a point in time
	/// </summary>
	public struct TangentKey<K> {
		/// <summary>
		/// Key time; tangents describe the slope entering and leaving this point.
		/// </summary>
		public float Time;
		public K Value;
		public K TangentIn;
		public K TangentOut;
		/// <summary>
		/// How the tangents are to be interpreted.
		/// </summary>
		public TangentType Type;

		public TangentKey(float time, K value, K tangentIn, K tangentOut, TangentType type) {
			Time = time;
			Value = value;
			TangentIn = tangentIn;
			TangentOut = tangentOut;
			Type = type;
		}
	}
}
