/*
 * Lerp-filtered axis that clamps each target to the axis range before the base setter moves the
 * value part of the way toward it, so the filter never aims outside the range.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Core.HidAxes
{
	public class ClampedLerpFilteredHidAxis : LerpFilteredHidAxis
	{
		public override double Value
		{
			get { return base.Value; }
			set { base.Value = Range.Clamp(value); }
		}

		public ClampedLerpFilteredHidAxis(DoubleValueRange range, double lerpStep)
			: base(range, lerpStep)
		{
		}

		public ClampedLerpFilteredHidAxis(string name, DoubleValueRange range, double lerpStep)
			: base(name, range, lerpStep)
		{
		}
	}
}
