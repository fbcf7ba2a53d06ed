/*
 * Immutable gradient parameters; each setter returns a copy with only the named fields replaced
 * and leaves the original value untouched.
 */
namespace Tobii.GameHub.Next.Core.Model
{
    public readonly record struct SensitivityGradientSettings(float Exponent, float InflectionPoint, float StartPoint, float EndPoint)
    {
        public SensitivityGradientSettings SetExponent(float exponent) =>
            new(exponent, InflectionPoint, StartPoint, EndPoint);

        public SensitivityGradientSettings SetInflectionPoint(float inflectionPoint) =>
            new(Exponent, inflectionPoint, StartPoint, EndPoint);

        /// <summary>
        /// Start and end are replaced together in one copy.
        /// </summary>
        public SensitivityGradientSettings SetStartAndEndPoints(float startPoint, float endPoint) =>
            new(Exponent, InflectionPoint, startPoint, endPoint);
    }
}
