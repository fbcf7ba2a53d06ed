/*
 * Wraps the static Tobii Game Integration API in an instance class implementing
 * ITobiiGameIntegrationApi. Almost every method forwards its call unchanged. Only tuning values
 * are converted: into the GameHubTuningValue struct on the way out, and back by name on the way
 * in.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Tobii.GameIntegration.Net;
using TW = Tobii.GameIntegration.Net.TobiiGameIntegrationApi;

namespace Tobii.GameHub.Infrastructure.Tobii
{
    /// <summary>
    /// A copy of one library tuning value, in which only Value can change after construction.
    /// Because it is a struct, editing an element taken from a list changes only that copy, and the
    /// copy must then be passed to SetTuningValue.
    /// </summary>
    public struct GameHubTuningValue
    {
        public string Name { get; }
        public float Min { get; }
        public float Max { get; }
        public float DefaultValue { get; }
        public float Value { get; set; }

        public GameHubTuningValue(string name, float min, float max, float defaultValue, float value)
        {
            this.Name = name;
            this.Min = min;
            this.Max = max;
            this.DefaultValue = defaultValue;
            this.Value = value;
        }
    }
    public class TobiiGameIntegrationApi : ITobiiGameIntegrationApi
    {
        public void TrackWindow(nint windowHandle)
        {
            TW.TrackWindow(windowHandle);
        }

        public void StopTracking()
        {
            TW.StopTracking();
        }

        public bool ExtendedViewIsPaused()
        {
            return TW.ExtendedViewIsPaused();
        }

        /// <summary>
        /// Pause and unpause both pass a fixed 0.2f as the library's second argument, and callers
        /// cannot choose it.
        /// </summary>
        public void ExtendedViewPause(bool reCenter)
        {
            TW.ExtendedViewPause(reCenter, 0.2f);
        }

        public void ExtendedViewUnPause()
        {
            TW.ExtendedViewUnPause(0.2f);
        }

        public void Update()
        {
            TW.Update();
        }

        public bool TryGetLatestGazePoint(out GazePoint gazePoint)
        {
            return TW.TryGetLatestGazePoint(out gazePoint);
        }

        public bool TryGetLatestHeadPose(out HeadPose headPose)
        {
            return TW.TryGetLatestHeadPose(out headPose);
        }

        public Transformation GetExtendedViewTransformation()
        {
            return TW.GetExtendedViewTransformation();
        }

        public void UpdateTrackerInfos()
        {
            TW.UpdateTrackerInfos();
        }

        public List<TrackerInfo> GetTrackerInfos()
        {
            return TW.GetTrackerInfos();
        }

        public bool IsTrackerConnected()
        {
            return TW.IsTrackerConnected();
        }

        public bool IsTrackerEnabled()
        {
            return TW.IsTrackerEnabled();
        }

        public void Shutdown()
        {
            TW.Shutdown();
        }

        public TrackerInfo GetTrackerInfo()
        {
            return TW.GetTrackerInfo();
        }

        public void ResetExtendedViewDefaultHeadPose()
        {
            TW.ResetExtendedViewDefaultHeadPose();
        }

        public void UpdateExtendedViewSettings(ExtendedViewSettings extendedViewSettings)
        {
            TW.UpdateExtendedViewSettings(extendedViewSettings);
        }

        /// <summary>
        /// The caller allocates the point buffer, and the library's int result is returned
        /// unchanged.
        /// </summary>
        public int GetExtendedViewSensitivityGradientAsPolyLine(Vector2[] allocatedPointsBuf, AxisSettings sensitivitySettings)
        {
            return TW.PlotCurvePoints(allocatedPointsBuf, sensitivitySettings);
        }

        /// <summary>
        /// Explicit interface implementation, so it is reachable only through
        /// ITobiiGameIntegrationApi. CurrentValue fills both DefaultValue and Value, so
        /// DefaultValue records the value at read time, not a separate library default.
        /// </summary>
        IList<GameHubTuningValue> ITobiiGameIntegrationApi.GetTuningValues()
        {
            return TW.GetTuningValues()
                .Select(t => new GameHubTuningValue(t.Name, t.MinValue, t.MaxValue, t.CurrentValue, t.CurrentValue))
                .ToList();
        }

        /// <summary>
        /// Only Name and Value reach the library; Min, Max and DefaultValue are not sent, and no
        /// range check happens here.
        /// </summary>
        public void SetTuningValue(GameHubTuningValue gameHubTuningValue)
        {
            TW.SetTuningValue(gameHubTuningValue.Name, gameHubTuningValue.Value);
        }
    }
}
