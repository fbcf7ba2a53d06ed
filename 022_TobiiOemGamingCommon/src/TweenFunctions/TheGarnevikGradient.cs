/*
 * Tween curve that rescales the input to a start/end window and then applies a power-shaped S
 * curve. The static Function does the work and can also be called directly.
 */
using System;

namespace Tobii.Oem.Gaming.Common.TweenFunctions
{
    public class TheGarnevikGradient : IDoubleTweenFunction
    {
        private readonly double _exponent;
        private readonly double _inflectionPoint;
        private readonly double _startPoint;
        private readonly double _endPoint;

        public TheGarnevikGradient(double exponent, double inflectionPoint, double startPoint, double endPoint)
        {
            _exponent = exponent;
            _inflectionPoint = inflectionPoint;
            _startPoint = startPoint;
            _endPoint = endPoint;
        }

        public double GetTweenValue(double normalizedValue)
        {
            return Function(normalizedValue, _exponent, _inflectionPoint, _startPoint, _endPoint);
        }

        public static double Function(double normalizedValue, double exponent, double inflectionPoint, double startPoint, double endPoint)
        {
            // Degenerate windows short-circuit: a window starting at or after 1 gives 0, and one
            // ending at or before 0 gives 1.
            if (startPoint >= 1.0)
            {
                return 0.0;
            }
            if (endPoint <= 0.0)
            {
                return 1.0;
            }
            // The exponent is held at 1 or more and the inflection point within (0, 1]. The input
            // x is then rescaled to the window and clamped to 0..1.
            exponent = Math.Max(exponent, 1.0);
            inflectionPoint = Math.Max(Math.Min(inflectionPoint, 1.0), double.Epsilon);
            double x = (normalizedValue - startPoint) / (endPoint - startPoint);
            x = Math.Min(Math.Max(x, 0.0), 1.0);
            if (inflectionPoint >= 1.0)
            {
                return Math.Pow(x, exponent);
            }
            // Below the inflection point p the result is (x/p)^e times p; from p on it is 1 minus
            // ((1-x)/(1-p))^e times (1-p). Both halves meet at (p, p), and d picks the half.
            // Example with e 2 and p 0.5: x 0.25 gives 0.125, x 0.5 gives 0.5, and x 0.75 gives
            // 0.875.
            double a = 1.0 / inflectionPoint;
            double b = a * x;
            double c = a / (a - 1.0);
            double d = Math.Min(Math.Floor(b), 1.0);
            return (1.0 - d) * (Math.Pow(b, exponent) / a) + d * (1.0 - Math.Pow(c * (1.0 - x), exponent) / c);
        }
    }
}
