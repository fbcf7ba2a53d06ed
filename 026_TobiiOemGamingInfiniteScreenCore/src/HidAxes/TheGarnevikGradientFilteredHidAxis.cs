/*
 * Axis that moves toward each target at a time-based rate: the gap is doubled and divided by the
 * range length, then passed through SensitivityGradient; the result times the range length times
 * the seconds since the previous set is added.
 */
using System.Diagnostics;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.HidAxes
{
	public class TheGarnevikGradientFilteredHidAxis : HidAxis
	{
		public SensitivityGradient SensitivityGradient { get; set; }

		private readonly Stopwatch _stopwatch;

		public override double Value
		{
			get { return base.Value; }
			set
			{
				// The first set adds nothing because the stopwatch is not yet running, so Elapsed
				// is zero; Restart then starts timing for the next set.
				base.Value +=
					SensitivityGradient.GetValue(2 * (value - base.Value) / Range.Length) *
					Range.Length * _stopwatch.Elapsed.TotalSeconds;
				_stopwatch.Restart();
			}
		}

		public TheGarnevikGradientFilteredHidAxis(DoubleValueRange range, SensitivityGradient sensitivityGradientSettings)
			: this(string.Empty, range, sensitivityGradientSettings)
		{
		}

		public TheGarnevikGradientFilteredHidAxis(string name, DoubleValueRange range, SensitivityGradient sensitivityGradientSettings)
			: base(name, range)
		{
			SensitivityGradient = new SensitivityGradient(sensitivityGradientSettings);
			_stopwatch = new Stopwatch();
		}
	}
}
