using System;
using Tobii.GameHub.Core.Process;
using Tobii.GameIntegration.Net;

namespace Tobii.GameHub.Infrastructure.Tobii
{
    public interface ITobiiTracker
    {
        GazePoint LatestGazePoint { get; }
        HeadPose LatestHeadPose { get; }
        Transformation LatestExtendedViewTransformation { get; }
        /// <summary>
        /// Nullable, so a start time may be absent.
        /// </summary>
        DateTime? TimeOfStart { get; }
        TobiiRectangle TrackedWindowRectangle { get; }

        /// <summary>
        /// Tracking is tied to the window of the given process.
        /// </summary>
        void TrackWindowFor(IProcessInfo processInfo);
        void StopTrackingWindow();
        void StartStopwatches();
        void Update();
        void ResetExtendedViewTransform();
        void UpdateExtendedViewSettings(ExtendedViewSettings extendedViewSettings);
    }
}
