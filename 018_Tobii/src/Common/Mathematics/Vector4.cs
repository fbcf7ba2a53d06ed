namespace Tobii.Common.Mathematics
{
	/// <summary>
	/// A vector with four components, the expanded form of a packed vector.
	/// </summary>
	public struct Vector4
	{
		public double X;
		public double Y;
		public double Z;
		public double W;
	}
}
