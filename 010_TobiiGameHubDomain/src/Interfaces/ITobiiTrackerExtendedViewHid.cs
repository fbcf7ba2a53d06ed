/*
 * Six-axis input device that also drives Extended View, exposing its default configuration, pause
 * state including pausing after recentering, enabling, settings updates, and transform reset.
 */
using Tobii.GameHub.Domain.Hids;
using Tobii.GameHub.Next.Core.Model;
using static Tobii.GameHub.Next.Core.Model.FeatureConfiguration;

namespace Tobii.GameHub.Domain.Interfaces
{
    public interface ITobiiTrackerExtendedViewHid : ISixAxisInputHid
    {
        ExtendedView DefaultConfiguration { get; }
        
        bool ExtendedViewIsPaused();
        void SetExtendedViewPausedAfterRecentering();
        void SetExtendedViewEnabled(bool isEnabled);
        void UpdateExtendedViewSettings(FeatureSettings.ExtendedView settings);
        void ResetExtendedViewTransform();
    }
}
