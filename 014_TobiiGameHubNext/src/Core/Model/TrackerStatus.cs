/*
 * Records whether a tracker is connected, enabled and active, plus its capability, with factories
 * for the disconnected and connected cases. TrackerConnected always sets the game-window tracking
 * error flag to false.
 */
namespace Tobii.GameHub.Next.Core.Model;

public record TrackerStatus(
    bool IsAnyTrackerConnected,
    bool IsEnabled,
    bool IsActive,
    bool HasErrorTrackingGameWindow,
    TrackerCapability Capability)
{
    public static readonly TrackerStatus NoTrackerConnected = new TrackerStatus(false, false, false, false, TrackerCapability.None);

    public static TrackerStatus TrackerConnected(TrackerCapability capability, bool isEnabled, bool isActive) => new TrackerStatus(true, isEnabled, isActive, false, capability);
    
    public bool CannotTrackGameWindow => IsAnyTrackerConnected && HasErrorTrackingGameWindow;
    
    public bool IsNoTrackerConnected => !IsAnyTrackerConnected;

    public TrackerProductType TrackerProductType
    {
        get
        {
            // The order of the checks matters. D2C is tested first, so a D2C capability maps to
            // D2C whatever its other flags are. A gaze-only capability such as ExeX falls through
            // to EyeTracker, and None maps to Unknown.
            return this switch
            {
                { Capability.IsD2CDevice: true } => TrackerProductType.D2C,
                { Capability.IsHorizonDevice: true } => TrackerProductType.Horizon,
                { Capability.IsGazeSupported: true } => TrackerProductType.EyeTracker,
                _ => TrackerProductType.Unknown,
            };
        }
    }
}
