/*
 * Tracker product kinds; Unknown is zero, so an unset value reads as Unknown.
 */
namespace Tobii.GameHub.Next.Core.Model
{
    public enum TrackerProductType
    {
        Unknown,
        EyeTracker,
        Horizon,
        D2C
    }
}
