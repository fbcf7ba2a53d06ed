/*
 * Gradient-filtered axis that runs every assigned value through Range.Clamp before handing it to
 * the base setter.
 */
using System;
using Tobii.Common.Mathematics;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.HidAxes {
    public class ClampedTheGarnevikGradientFilteredHidAxis : TheGarnevikGradientFilteredHidAxis {

        public ClampedTheGarnevikGradientFilteredHidAxis(DoubleValueRange range, SensitivityGradient sensitivityGradientSettings) : base(range, sensitivityGradientSettings) { }

        public ClampedTheGarnevikGradientFilteredHidAxis(string name, DoubleValueRange range, SensitivityGradient sensitivityGradientSettings) : base(name, range, sensitivityGradientSettings) { }
        public override double Value {
            get { return base.Value; }
            set {
                // Clamping happens before the base setter runs, so the inherited setter receives
                // the adjusted value rather than the raw input.
                base.Value = Range.Clamp(value);
            }
        }
    }
}
