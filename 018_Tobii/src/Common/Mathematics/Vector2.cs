using System;

namespace Tobii.Common.Mathematics
{
	/// <summary>
	/// A vector with two components.
	/// </summary>
	public struct Vector2
	{
		public double X;
		public double Y;

		public Vector2(double x, double y)
		{
			X = x;
			Y = y;
		}

		public static Vector2 Zero
		{
			// A new value on each access.
			get { return new Vector2(0, 0); }
		}

		public double Length()
		{
			return Math.Sqrt(X * X + Y * Y);
		}

		public static Vector2 Normalize(Vector2 value)
		{
			var length = value.Length();
			// Divides by the length: (3, 4) has length 5 and becomes (0.6, 0.8).
			return new Vector2(value.X / length, value.Y / length);
		}

		public static Vector2 operator -(Vector2 value1, Vector2 value2)
		{
			return new Vector2(value1.X - value2.X, value1.Y - value2.Y);
		}

		public static Vector2 operator *(Vector2 value, double scaleFactor)
		{
			return new Vector2(value.X * scaleFactor, value.Y * scaleFactor);
		}

		public static bool operator ==(Vector2 value1, Vector2 value2)
		{
			// Exact comparison of doubles, with no tolerance.
			return value1.X == value2.X && value1.Y == value2.Y;
		}

		public static bool operator !=(Vector2 value1, Vector2 value2)
		{
			return !(value1 == value2);
		}

		public override bool Equals(object obj)
		{
			return obj is Vector2 && this == (Vector2)obj;
		}

		public override int GetHashCode()
		{
			// Equal vectors give equal hashes, as Equals requires.
			return X.GetHashCode() ^ Y.GetHashCode();
		}
	}
}
