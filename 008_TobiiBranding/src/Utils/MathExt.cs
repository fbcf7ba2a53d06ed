/*
 * Small numeric helpers for clamping, safe division, interpolation and 2D dot products.
 */
using System;
using System.Windows;

namespace Tobii.Branding.Utils
{
    public static class MathExt
    {
        public static double Clamp(double v, double min, double max)
        {
            // When min > max the result is always max; for example, Clamp(5, 0, 3) gives 3.
            return Math.Min(Math.Max(v, min), max);
        }

        public static double SafeRatio(double v, double range)
        {
            // The negated comparison also catches a NaN range, returning 0 for zero, negative or
            // NaN ranges.
            if (!(range > 0))
            {
                return 0;
            }
            return v / range;
        }

        public static double Lerp(double t, double min, double max)
        {
            // t is not clamped, so values outside 0..1 extrapolate; for example, Lerp(0.25, 10,
            // 20) gives 12.5.
            return min + t * (max - min);
        }

        public static double Dot(Vector v1, Vector v2)
        {
            return v1.X * v2.X + v1.Y * v2.Y;
        }
    }
}
