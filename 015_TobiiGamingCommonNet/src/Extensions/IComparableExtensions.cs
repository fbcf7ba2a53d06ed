/*
 * Clamps any IComparable value into an inclusive range, using only CompareTo.
 */
using System;

namespace Tobii.Gaming.Common.Net.Extensions
{
    public static class IComparableExtensions
    {
        public static T Clamp<T>(this T value, T minimumValue, T maximumValue) where T : IComparable<T>
        {
            // The minimum is checked first, so with reversed bounds it wins: Clamp(5, 10, 3)
            // returns 10.
            if (value.CompareTo(minimumValue) < 0)
            {
                return minimumValue;
            }
            if (value.CompareTo(maximumValue) > 0)
            {
                return maximumValue;
            }
            return value;
        }
    }
}
