/*
 * Axis whose assigned values pass through Range.Clamp before HidAxis stores them.
 */
using System;
using System.Collections.Concurrent;
using Tobii.Common.Mathematics;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.HidAxes {
	public class ClampedHidAxis : HidAxis {
		/// <summary>
		/// Reads return the base value unchanged; only writes are adjusted.
		/// </summary>
		public override double Value { get { return base.Value; } set { base.Value = Range.Clamp(value); } }
		public ClampedHidAxis(DoubleValueRange range) : base(range) { }

		public ClampedHidAxis(string name, DoubleValueRange range) : base(name, range) { }
	}
}
