/*
 * Axis that moves its value by a gradient-shaped step: the gap to the target, as a fraction of the
 * range length, goes through SensitivityGradient, and the result is scaled back to range units and
 * added.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Core.HidAxes
{
	public class DampenedHidAxis : HidAxis
	{
		public SensitivityGradient SensitivityGradient { get; set; }

		public override double Value
		{
			get { return base.Value; }
			set { base.Value += SensitivityGradient.GetValue((value - base.Value)/Range.Length)*Range.Length; }
		}

		public DampenedHidAxis(DoubleValueRange range, SensitivityGradient sensitivityGradientSettings)
			: this(string.Empty, range, sensitivityGradientSettings)
		{
		}

		public DampenedHidAxis(string name, DoubleValueRange range, SensitivityGradient sensitivityGradientSettings)
			: base(name, range)
		{
			SensitivityGradient = new SensitivityGradient(sensitivityGradientSettings);
		}
	}
}
