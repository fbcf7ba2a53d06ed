namespace Tobii.Common.Mathematics
{
	/// <summary>
	/// Indicates the overlap between two objects, for when testing for collisions. 
	/// </summary>
	public enum ContainmentType
	{

        /// <summary>
        /// Indicates that there is no overlap between two objects.
        /// </summary>
        Disjoint,

        /// <summary>
        /// Indicates that one object fully contains the other.
        /// </summary>
        Contains,

        /// <summary>
        /// Indicates that there is some overlap between two objects
        /// </summary>
        Intersects
	}
}
