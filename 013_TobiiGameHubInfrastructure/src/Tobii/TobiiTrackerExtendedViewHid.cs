/*
 * Presents the eye tracker's extended-view head transform as an input device. Activate and
 * Deactivate start and stop window tracking on the shared ITobiiTracker. Read copies the tracker's
 * latest cached transformation into the six axis properties, and availability comes from the
 * tracker status adapter. Pause state goes straight to the game integration API, while settings
 * and recentering go through the tracker.
 */
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Domain.Hids;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Domain.NextAdapters;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameIntegration.Net;

namespace Tobii.GameHub.Infrastructure.Tobii
{
    public class TobiiTrackerExtendedViewHid : ITobiiTrackerExtendedViewHid
    {
        private readonly ITobiiTracker _tobiiTracker;
        private readonly ITrackerStatusAdapter _trackerStatusAdapter;
        private readonly ILogger _logger;
        private readonly ITobiiGameIntegrationApi _tobiiGameIntegrationApi;

        public TobiiTrackerExtendedViewHid(ITobiiTracker tobiiTracker, ITrackerStatusAdapter trackerStatusAdapter, ILogger logger, ITobiiGameIntegrationApi tobiiGameIntegrationApi)
        {
            _tobiiTracker = tobiiTracker;
            _trackerStatusAdapter = trackerStatusAdapter;
            _logger = logger;
            _tobiiGameIntegrationApi = tobiiGameIntegrationApi;
            // Built once per instance from the default feature configuration; the getter returns
            // that same object.
            DefaultConfiguration = ExtendedViewConversionExtensions.GetDefaultFeatureConfiguration();
        }

        public FeatureConfiguration.ExtendedView DefaultConfiguration { get; }
        public float YawDegrees { get; private set; }
        public float PitchDegrees { get; private set; }
        public float RollDegrees { get; private set; }
        public float XMillimeters { get; private set; }
        public float YMillimeters { get; private set; }
        public float ZMillimeters { get; private set; }
        public string Name => "TobiiTrackerExtendedViewHid";
        public bool RequiresConfiguration => false;

        public bool CheckAvailability()
        {
            // Unavailable only while the status reports it cannot track the game window, which
            // TobiiTracker sets when a window is tracked and no tracker is connected.
            return !_trackerStatusAdapter.TrackerStatus.CannotTrackGameWindow;
        }

        public void Activate(IProcessInfo processInfo)
        {
            _logger.Write(LogEntrySeverity.Info, "Activating TobiiTrackerExtendedViewHid");
            _tobiiTracker.TrackWindowFor(processInfo);
        }

        public void Deactivate()
        {
            _logger.Write(LogEntrySeverity.Info, "Deactivating TobiiTrackerExtendedViewHid");
            _tobiiTracker.StopTrackingWindow();
        }

        public void Read()
        {
            // Read makes no API call, so values are only as fresh as the last TobiiTracker.Update.
            // All six come from one transformation, so they stay consistent with each other.
            Transformation extendedViewTransformation = _tobiiTracker.LatestExtendedViewTransformation;
            
            YawDegrees = extendedViewTransformation.Rotation.Yaw;
            PitchDegrees = extendedViewTransformation.Rotation.Pitch;
            // Roll is the only axis whose sign is flipped; for example, a tracker roll of 5
            // becomes -5 degrees.
            RollDegrees = -extendedViewTransformation.Rotation.Roll;
            XMillimeters = extendedViewTransformation.Position.X;
            YMillimeters = extendedViewTransformation.Position.Y;
            ZMillimeters = extendedViewTransformation.Position.Z;
        }

        public void SetExtendedViewPausedAfterRecentering()
        {
            // Passes true here, unlike the disable path in SetExtendedViewEnabled, which passes
            // false, so the two kinds of pause reach the API with different flags.
            _tobiiGameIntegrationApi.ExtendedViewPause(true);
        }

        public void SetExtendedViewEnabled(bool isEnabled)
        {
            if(isEnabled)
            {
                _tobiiGameIntegrationApi.ExtendedViewUnPause();
            }
            else
            {
                _tobiiGameIntegrationApi.ExtendedViewPause(false);
            }
        }

        public void UpdateExtendedViewSettings(FeatureSettings.ExtendedView settings)
        {
            _tobiiTracker.UpdateExtendedViewSettings(settings.ToExtendedViewSettings());
        }

        public void ResetExtendedViewTransform()
        {
            _tobiiTracker.ResetExtendedViewTransform();
        }
        
        /// <summary>
        /// There is nothing to configure, matching RequiresConfiguration being false, so this
        /// always reports success.
        /// </summary>
        public HidConfigureResult Configure() => HidConfigureResult.Success;

        public bool ExtendedViewIsPaused() => _tobiiGameIntegrationApi.ExtendedViewIsPaused();
    }
}
