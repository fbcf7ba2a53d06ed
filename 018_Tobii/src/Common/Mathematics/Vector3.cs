namespace Tobii.Common.Mathematics
{
	/// <summary>
	/// A vector with three components.
	/// </summary>
	public struct Vector3
	{
		public double X;
		public double Y;
		public double Z;

		public Vector3(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}
}
