/*
 * Output counterpart of the six-axis input: callers set three rotations and three positions, then
 * call Write with an interpolation factor.
 */
namespace Tobii.GameHub.Domain.Hids
{
    public interface ISixAxisOutputHid : IHid
    {
        float YawDegrees { get; set; }
        float PitchDegrees { get; set; }
        float RollDegrees { get; set; }
        
        float XMillimeters { get; set; }
        float YMillimeters { get; set; }
        float ZMillimeters { get; set; }

        void Write(double interpolationFactor);
    }
}
