/*
 * Configures eye-tracking view control for an application that receives view data through a
 * SimConnect-based feature instead of FreeTrack, with no profile file editing. The constructor
 * follows the same order as the FreeTrack subclasses: build defaults, overlay saved settings keyed
 * by class name, wrap them in the feature from the injected factory, then restore defaults and
 * clamp the loaded ranges. Install detection adds a check for an executable named after the first
 * process name.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Tobii.Oem.Gaming.Common;
    using Tobii.Oem.Gaming.Common.Extensions;
    using Tobii.Oem.Gaming.Common.Statistics;
    using Tobii.Oem.Gaming.GameHub.Domain;
    using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
    using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
    using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
    using Tobii.Oem.Gaming.InfiniteScreen.Core.Enums;
    using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;

    public class Prepar3D : SupportedHidApplication
    {
        public Prepar3D(
            Func<InfiniteScreenHidSettings, SimConnectHidFeature> hidMapperFactory,
            TobiiTracker tobiiTracker,
            ILegacySettingsSerializer settingsSerializer,
            IProcessEventSource processEventSource,
            ISettingsPersistence settingsPersistence,
            IUsageStatisticsRecorder usageStatisticsRecorder,
            IInstalledApplicationsRepository installedApplicationsRepository)
            : base(processEventSource, settingsSerializer, settingsPersistence, usageStatisticsRecorder, installedApplicationsRepository, "Prepar3D")
        {
            var gradient = new SensitivityGradient(0.15, 2.0, 0.8, 0.0, 1.0);

            // Yaw gets twice the span of pitch here: -0.5 to 0.5 against -0.25 to 0.25.
            var yawRange = new DoubleValueRange(-0.5, 0.5);
            var pitchRange = new DoubleValueRange(-0.25, 0.25);
            const double gazeViewSmoothing = 0.4;

            var headViewGradient = new SensitivityGradient(0.75, 1.25, 0.5, 0.02, 1.0);
            const double headViewSmoothing = 1.0;

            // Gaze and head view both start enabled only on devices with head pose support.
            // Otherwise both default to Disabled, although LookAround stays in the supported gaze
            // modes below.
            var settings = new InfiniteScreenHidSettings(gradient, gazeViewSmoothing, yawRange, pitchRange, yawRange, pitchRange, headViewGradient, headViewSmoothing)
            {
                GazeViewMode = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? GazeViewMode.LookAround : GazeViewMode.Disabled,
                HeadViewMode = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? HeadViewMode.RotateOnly : HeadViewMode.Disabled
            };

            // No FreeTrack instance is created, because the factory takes only the settings. The
            // cast throws if the factory returns anything other than an InfiniteScreenHidFeature.
            InfiniteScreenFeature = (InfiniteScreenHidFeature)hidMapperFactory(settingsSerializer.DeserializeSettings(GetType().Name, InfiniteScreenHidSettings.SerializationName, settings));

            InfiniteScreenFeature.Settings.SupportedGazeViewModes = new[] { GazeViewMode.LookAround, GazeViewMode.Disabled };
            InfiniteScreenFeature.Settings.SupportedHeadViewModes = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? new[] { HeadViewMode.Disabled, HeadViewMode.RotateOnly, HeadViewMode.RotateAndMove } : Enumerable.Empty<HeadViewMode>();

            InfiniteScreenFeature.Settings.GazeViewSensitivityGradient.DefaultSensitivityGradient = gradient;
            InfiniteScreenFeature.Settings.DefaultGazeTrackingSmoothingFactor = gazeViewSmoothing;

            // Loaded bounds pass through Clamp on the defaults. Yaw bounds and limits are held to
            // the wider -0.5 to 0.5 range, and pitch to -0.25 to 0.25.
            InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum = yawRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum = yawRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum = pitchRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum = pitchRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum);

            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum = yawRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum = yawRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum = pitchRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum = pitchRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum);

            InfiniteScreenFeature.Settings.HeadViewSensitivityGradient.DefaultSensitivityGradient = headViewGradient;
            InfiniteScreenFeature.Settings.DefaultHeadTrackingSmoothingFactor = headViewSmoothing;
        }

        public override Guid Guid => new Guid("DEB8F4D2-5578-4DF6-A6B5-3F41F9EB8C17");

        public override IEnumerable<string> ProcessNames => new[] { "Prepar3D" };

        /// <summary>
        /// Fixed at true instead of being derived from a file search.
        /// </summary>
        public override bool IsConfigFileAvailable { get; } = true;

        public override Uri WebPage => new Uri("https://eyetracker-portal.example/games/prepar3d/");

        protected override string WindowsRegistryUninstallDisplayName { get; } = null;

        protected override bool IsInstallLocationValid(ref System.IO.DirectoryInfo directory)
        {
            if (!base.IsInstallLocationValid(ref directory))
            {
                return false;
            }

            // Reached only when the base check passes, so the executable test adds to that check
            // instead of replacing it.
            return this.IsValidGameDirectory(directory);
        }

        private bool IsValidGameDirectory(System.IO.DirectoryInfo gameDirectory)
        {
            // Uses only the first process name. If ProcessNames were empty, FirstOrDefault would
            // return null and the path would end in just .exe.
            return gameDirectory.ExistsNow() && System.IO.File.Exists(System.IO.Path.Combine(gameDirectory.FullName, this.ProcessNames.FirstOrDefault() + ".exe"));
        }
    }
}
