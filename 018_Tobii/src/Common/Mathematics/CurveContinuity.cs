namespace Tobii.Common.Mathematics
{
	/// <summary>
	/// Defines how the value of a Curve is interpolated between individual CurveKeys.
	/// </summary>
	public enum CurveContinuity
	{
		/// <summary>
		/// Interpolate between the values of two CurveKeys using a cubic function.
		/// </summary>
		Smooth,

		/// <summary>
		/// Interpolate between the values of two CurveKeys using a constant function.
		/// </summary>
		Step
	}
}
