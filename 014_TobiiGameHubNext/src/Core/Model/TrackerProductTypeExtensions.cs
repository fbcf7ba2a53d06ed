/*
 * Maps a tracker product type to a lowercase string for URLs, and returns "unknown" for any value
 * without its own case.
 */
namespace Tobii.GameHub.Next.Core.Model;

public static class TrackerProductTypeExtensions
{
    public static string ToUrlString(this TrackerProductType productType) => productType switch
    {
        TrackerProductType.D2C => "d2c",
        TrackerProductType.Horizon => "horizon",
        TrackerProductType.EyeTracker => "eyetracker",
        _ => "unknown"
    };
}
