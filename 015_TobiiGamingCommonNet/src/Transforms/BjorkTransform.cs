using Tobii.Gaming.Common.Net.Abstractions;

namespace Tobii.Gaming.Common.Net.Transforms
{
    /// <summary>
    /// S-shaped easing curve: it rises by a power law up to the inflection point, then mirrors that
    /// shape down to 1, over the span from startPoint to endPoint.
    /// </summary>
    public class BjorkTransform : ITransform<double, double>
    {
        private readonly double _exponent;
        private readonly double _inflectionPoint;
        private readonly double _startPoint;
        private readonly double _endPoint;

        public BjorkTransform(double exponent, double inflectionPoint, double startPoint, double endPoint)
        {
            _exponent = exponent;
            _inflectionPoint = inflectionPoint;
            _startPoint = startPoint;
            _endPoint = endPoint;
        }

        public double Transform(double normalizedValue)
        {
            return Function(normalizedValue, _exponent, _inflectionPoint, _startPoint, _endPoint);
        }

        public static double Function(
            double normalizedValue, 
            double exponent, 
            double inflectionPoint, 
            double startPoint, 
            double endPoint)
        {
            // These checks come before any division, so an empty or inverted span returns a fixed
            // end instead of dividing by zero.
            if (startPoint >= 1.0)
            {
                return 0.0;
            }
            if (endPoint <= 0.0)
            {
                return 1.0;
            }

            // Make sure input is OK
            exponent = System.Math.Max(exponent, 1.0);
            // The lower bound keeps the inflection point above zero so that 1/inflectionPoint
            // stays finite.
            inflectionPoint = System.Math.Max(System.Math.Min(inflectionPoint, 1.0), double.Epsilon);

            // The algorithm follows a linear function between startPoint and endPoint
            // so we can map any input to the parameter space accordingly
            var x = (normalizedValue - startPoint) / (endPoint - startPoint);
            // Inputs before startPoint map to 0 and inputs after endPoint map to 1.
            x = System.Math.Min(System.Math.Max(x, 0.0), 1.0);

            var a = 1.0 / inflectionPoint;
            var b = a * x;
            // With inflectionPoint at 1, a is 1 and c is infinite, so the first branch is used for
            // every x.
            var c = a / (a - 1.0);

            // d is 0 before the inflection point and 1 from it onward, and it selects one of the
            // two branches.
            var d = System.Math.Min(System.Math.Floor(b), 1.0);

            // Example: with exponent 2 and inflectionPoint 0.5, x = 0.25 gives 0.125 and x = 0.75
            // gives 0.875.
            return d < 1.0 || a <= 1.0
                ? System.Math.Pow(b, exponent) / a
                : 1.0 - System.Math.Pow(c * (1.0 - x), exponent) / c;
        }
    }
}
