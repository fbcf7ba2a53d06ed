/*
 * Describes what a tracker supports through three flags, with named presets and derived checks for
 * each device kind.
 */
namespace Tobii.GameHub.Next.Core.Model;

public readonly record struct TrackerCapability(bool IsGazeSupported, bool IsHeadPoseSupported, bool IsTrackerD2C)
{
    public static readonly TrackerCapability None = new(false, false, false);
    public static readonly TrackerCapability D2C = new(false, false, true);
    public static readonly TrackerCapability EyeTracker = new(true, true, false);
    public static readonly TrackerCapability ExeX = new(true, false, false);
    public static readonly TrackerCapability Horizon = new(false, true, false);

    public bool IsHorizonDevice => !IsGazeSupported && IsHeadPoseSupported;

    public bool IsEyeXDevice => IsGazeSupported && !IsHeadPoseSupported;

    public bool IsD2CDevice => IsTrackerD2C;

    /// <summary>
    /// A D2C device needs HorizonD2CCompatibility. Otherwise a game passes if HorizonCompatibility
    /// is set or the device is not Horizon-like. For example, EyeTracker supports both gaze and
    /// head pose, so it is not Horizon-like and accepts any game.
    /// </summary>
    public bool IsGameCompatible(GameInfo info) =>
        IsD2CDevice ? info.HorizonD2CCompatibility : info.HorizonCompatibility || !IsHorizonDevice;
}
