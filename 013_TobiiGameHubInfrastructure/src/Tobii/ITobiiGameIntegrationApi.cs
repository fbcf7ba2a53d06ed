using System.Collections.Generic;
using System.Numerics;
using Tobii.GameIntegration.Net;

namespace Tobii.GameHub.Infrastructure.Tobii
{
    public interface ITobiiGameIntegrationApi
    {
        /// <summary>
        /// nint holds the native-sized window handle.
        /// </summary>
        void TrackWindow(nint windowHandle);
        void StopTracking();
        bool ExtendedViewIsPaused();
        void ExtendedViewPause(bool reCenter);
        void ExtendedViewUnPause();
        void Update();
        bool TryGetLatestGazePoint(out GazePoint gazePoint);
        bool TryGetLatestHeadPose(out HeadPose headPose);
        Transformation GetExtendedViewTransformation();
        void UpdateTrackerInfos();
        List<TrackerInfo> GetTrackerInfos();
        bool IsTrackerConnected();
        bool IsTrackerEnabled();
        void Shutdown();
        TrackerInfo GetTrackerInfo();
        void ResetExtendedViewDefaultHeadPose();
        void UpdateExtendedViewSettings(ExtendedViewSettings extendedViewSettings);
        /// <summary>
        /// The caller allocates the points buffer and the method writes into it; the sensitivity
        /// comes from the axis settings.
        /// </summary>
        int GetExtendedViewSensitivityGradientAsPolyLine(Vector2[] allocatedPointsBuf, AxisSettings sensitivitySettings);
        IList<GameHubTuningValue> GetTuningValues();
        /// <summary>
        /// Sets one tuning value at a time; GetTuningValues returns them all.
        /// </summary>
        void SetTuningValue(GameHubTuningValue gameHubTuningValue);
    }
}
