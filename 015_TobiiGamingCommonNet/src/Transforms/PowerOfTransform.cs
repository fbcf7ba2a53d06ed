/*
 * Eases a normalized value by raising it to a fixed power; for example, 0.5 with power 2 gives
 * 0.25, so exponents above 1 start slowly.
 */
using System;
using Tobii.Gaming.Common.Net.Abstractions;

namespace Tobii.Gaming.Common.Net.Transforms
{
    public class PowerOfTransform : ITransform<double,double>
    {
        private readonly double _powerOf;

        public PowerOfTransform(double powerOf)
        {
            _powerOf = powerOf;
        }

        public double Transform(double normalizedValue)
        {
            return Math.Pow(normalizedValue, _powerOf);
        }
    }
}
