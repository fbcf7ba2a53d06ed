using System;
using Newtonsoft.Json;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core
{
	/// <summary>
	/// A closed range of doubles, Minimum to Maximum.
	/// </summary>
	public class DoubleValueRange
	{
		[JsonConstructor]
		public DoubleValueRange(double minimum, double maximum)
		{
			Minimum = minimum;
			Maximum = maximum;
		}

		public DoubleValueRange(DoubleValueRange range) : this(range.Minimum, range.Maximum)
		{
		}

		public double Minimum { get; set; }

		public double Maximum { get; set; }

		[JsonIgnore]
		public double Length => Maximum - Minimum;

		[JsonIgnore]
		public double Center => (Minimum + Maximum) / 2;

		public double Clamp(double value)
		{
			return Math.Max(Minimum, Math.Min(Maximum, value));
		}

		/// <summary>
		/// Scales this range about its centre by the factor and returns it: (-1, 1) scaled by 0.5
		/// becomes (-0.5, 0.5).
		/// </summary>
		public DoubleValueRange Scale(double factor)
		{
			var center = Center;
			var halfLength = Length / 2 * factor;
			Minimum = center - halfLength;
			Maximum = center + halfLength;
			return this;
		}
	}
}
