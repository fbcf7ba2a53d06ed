namespace Tobii.Common.Mathematics
{
	/// <summary>
	/// A point in two dimensions.
	/// </summary>
	public struct Point
	{
		public double X;
		public double Y;

		public Point(double x, double y)
		{
			X = x;
			Y = y;
		}
	}
}
