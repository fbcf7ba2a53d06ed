/*
 * Contract for a pose sink that can be switched on and off and receives six-axis pose values on
 * each write.
 */
namespace Tobii.GameHub.Experimental.ExtendedViewAPI
{
    public interface IGameHubExtendedViewOutput
    {
        bool Enabled { get; set; }
        string Description { get; }

        void Write(float yawDegrees, float pitchDegrees, float rollDegrees, float xMillimeter,
            float yMillimeter, float zMillimeter);
    }
}
