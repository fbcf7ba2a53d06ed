namespace Tobii.Common.Mathematics
{
	/// <summary>
	/// Indicates how an object may intersect with a plane.
	/// </summary>
	public enum PlaneIntersectionType
	{
        /// <summary>
        /// The object lies in front of the plane.
        /// </summary>
		Front,

        /// <summary>
        /// The object lies behind the plane.
        /// </summary>
		Back,

        /// <summary>
        /// The object intersects the plane.
        /// </summary>
		Intersecting
	}
}
