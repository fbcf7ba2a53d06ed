/*
 * Axis that smooths writes: each set moves the value by a LerpStep fraction of the gap to the
 * target, with LerpStep kept within 0 to 1.
 */
using System;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.HidAxes
{
	public class LerpFilteredHidAxis : HidAxis
	{
		private double _lerpStep;

		public double LerpStep
		{
			get { return _lerpStep; }
			set { _lerpStep = Math.Max(Math.Min(value, 1.0), 0.0); }
		}

		public override double Value
		{
			get { return base.Value; }
			// With value 0, target 100 and LerpStep 0.25, one set gives 25 and the next gives
			// 43.75; a step of 0 freezes the value.
			set { base.Value += (value - base.Value) * LerpStep; }
		}

		public LerpFilteredHidAxis(DoubleValueRange range, double lerpStep)
			: base(range)
		{
			LerpStep = lerpStep;
		}

		public LerpFilteredHidAxis(string name, DoubleValueRange range, double lerpStep)
			: base(name, range)
		{
			LerpStep = lerpStep;
		}
	}
}
