/*
 * A device read as three rotations in degrees and three positions in millimetres, with values
 * obtained through Read.
 */
namespace Tobii.GameHub.Domain.Hids
{
    public interface ISixAxisInputHid : IHid
    {
        float YawDegrees { get; }
        float PitchDegrees { get; }
        float RollDegrees { get; }
        
        float XMillimeters { get; }
        float YMillimeters { get; }
        float ZMillimeters { get; }

        void Read();
    }
}
