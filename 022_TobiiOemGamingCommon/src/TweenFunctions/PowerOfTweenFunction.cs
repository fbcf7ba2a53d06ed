/*
 * Eases a normalized value by raising it to a fixed power. For example, 0.5 with power 2 gives
 * 0.25, and with power 0.5 gives about 0.707.
 */
using System;

namespace Tobii.Oem.Gaming.Common.TweenFunctions
{
    public class PowerOfTweenFunction : IDoubleTweenFunction
    {
        private readonly double _powerOf;

        public PowerOfTweenFunction(double powerOf)
        {
            _powerOf = powerOf;
        }

        public double GetTweenValue(double normalizedValue)
        {
            return Math.Pow(normalizedValue, _powerOf);
        }
    }
}
