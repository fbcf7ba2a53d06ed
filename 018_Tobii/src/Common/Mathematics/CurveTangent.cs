namespace Tobii.Common.Mathematics
{
	/// <summary>
	/// Specifies a tangent of a CurveKey which will be used to interpolate between this key and the next key.
	/// </summary>
	public enum CurveTangent
	{
		/// <summary>
		/// Interpolation between keys will begin and/or end horizontally.
		/// </summary>
		Flat,

		/// <summary>
		/// Interpolation between keys will be linear.
		/// </summary>
		Linear,

		/// <summary>
		/// Interpolation between keys will be automatically calculated to yield a continuous, smooth derivative between this key and the next key.
		/// </summary>
		Smooth
	}
}
