namespace Tobii.Common.Mathematics
{
	/// <summary>
	/// Defines how a Curve evaluates when the time is outside its set of keys.
	/// </summary>
	public enum CurveLoopType
	{
		/// <summary>
		/// The curve will evaluate the value of its first key when the time is less than the time of its first key;
		/// and its last key, when the time is greater than the time of its last key.
		/// </summary>
		Constant,

		/// <summary>
		/// Causes the curve to restart from its first key when its last key is reached.
		/// The values of the keys do not need to match.
		/// </summary>
		Cycle,

		/// <summary>
		/// Causes the curve to repeat itself, but from an offset of the first curve's last key.
		/// When this curve type is used, the keys' values must match.
		/// </summary>
		CycleOffset,

		/// <summary>
		/// Causes the curve to repeat itself in a backward and forward motion between its first and last key.
		/// </summary>
		Oscillate,

		/// <summary>
		/// Creates a reflection on either side of the curve to form a linear ray.
		/// </summary>
		Linear
	}
}
