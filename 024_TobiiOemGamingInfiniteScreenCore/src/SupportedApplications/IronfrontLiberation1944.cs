/*
 * Configures eye-tracking view control for another game on the same engine base, using the same
 * default gaze and head-view values as the other engine subclass. The constructor builds defaults,
 * overlays saved settings looked up under this class name, and wraps them in a FreeTrack-based
 * feature. It then restores the defaults and clamps the loaded ranges. EnableFreeTrack and the
 * custom profile directory name are not overridden. Profile files therefore get the base
 * single-line freeTrack=1 edit, and custom profiles are searched under the base's space-joined
 * folder name.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Tobii.Oem.Gaming.Common;
    using Tobii.Oem.Gaming.Common.Statistics;
    using Tobii.Oem.Gaming.GameHub.Domain;
    using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
    using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
    using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
    using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid.HidMappers;
    using Tobii.Oem.Gaming.InfiniteScreen.Core.Enums;
    using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;

    public class IronfrontLiberation1944 : ArmaEngineApplication
    {
        public IronfrontLiberation1944(Func<FreeTrack, InfiniteScreenHidSettings, FreeTrackHidFeature> hidMapperFactory,
            Func<double, FreeTrack> freeTrackFactory,
            TobiiTracker tobiiTracker,
            ILegacySettingsSerializer settingsSerializer,
            IProcessEventSource processEventSource,
            ISettingsPersistence settingsPersistence,
            IUsageStatisticsRecorder usageStatisticsRecorder,
            IInstalledApplicationsRepository installedApplicationsRepository)
            : base(processEventSource, settingsSerializer, settingsPersistence, usageStatisticsRecorder, installedApplicationsRepository, "Iron Front: Liberation 1944")
        {
            // These values are used twice: as the initial settings and, after loading, as the
            // stored defaults.
            var gradient = new SensitivityGradient(0.15, 2.0, 0.8, 0.0, 1.0);

            var yawRange = new DoubleValueRange(-0.25, 0.25);
            var pitchRange = new DoubleValueRange(-0.25, 0.25);
            const double gazeViewSmoothing = 0.4;

            var headViewGradient = new SensitivityGradient(0.75, 1.25, 0.5, 0.02, 1.0);
            const double headViewSmoothing = 1.0;

            // Head view defaults to RotateOnly only when the tracker reports head pose support.
            // Gaze view always starts in LookAround.
            var settings = new InfiniteScreenHidSettings(gradient, gazeViewSmoothing, yawRange, pitchRange, yawRange, pitchRange, headViewGradient, headViewSmoothing)
            {
                GazeViewMode = GazeViewMode.LookAround,
                HeadViewMode = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? HeadViewMode.RotateOnly : HeadViewMode.Disabled
            };

            // Saved settings are keyed by the runtime class name. The cast throws if the factory
            // returns a different feature type.
            InfiniteScreenFeature = (InfiniteScreenHidFeature)hidMapperFactory(freeTrackFactory(1), settingsSerializer.DeserializeSettings(GetType().Name, InfiniteScreenHidSettings.SerializationName, settings));

            InfiniteScreenFeature.Settings.SupportedGazeViewModes = new[] { GazeViewMode.LookAround, GazeViewMode.Disabled };
            // Without head pose support, no head view modes are offered.
            InfiniteScreenFeature.Settings.SupportedHeadViewModes = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? new[] { HeadViewMode.Disabled, HeadViewMode.RotateOnly, HeadViewMode.RotateAndMove } : Enumerable.Empty<HeadViewMode>();

            InfiniteScreenFeature.Settings.GazeViewSensitivityGradient.DefaultSensitivityGradient = gradient;
            InfiniteScreenFeature.Settings.DefaultGazeTrackingSmoothingFactor = gazeViewSmoothing;

            // Loaded yaw and pitch bounds, and their limits below, pass through Clamp on the
            // default range of -0.25 to 0.25 before they are kept.
            InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum = yawRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum = yawRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum = pitchRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum = pitchRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum);

            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum = yawRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum = yawRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum = pitchRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum = pitchRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum);

            // Head view defaults are also set after loading, so they follow these constants
            // instead of the saved file.
            InfiniteScreenFeature.Settings.HeadViewSensitivityGradient.DefaultSensitivityGradient = headViewGradient;
            InfiniteScreenFeature.Settings.DefaultHeadTrackingSmoothingFactor = headViewSmoothing;
        }

        public override Guid Guid => new Guid("36C2390B-215F-4938-9B13-1EEAC69C7AA1");

        protected override string WindowsRegistryUninstallDisplayName { get; } = "Iron Front : Liberation 1944";

        /// <summary>
        /// With a single name, install detection requires that name plus .exe in the folder.
        /// </summary>
        public override IEnumerable<string> ProcessNames => new[] { "Ironfront" };

        protected override string UserProfileDirectoryName { get; } = "Iron Front";

        /// <summary>
        /// Profile files must end in .IFProfile. The base skips files ending in .vars.IFProfile.
        /// </summary>
        protected override string UserProfileFileNameEnding { get; } = "IFProfile";

        public override Uri WebPage => new Uri("https://eyetracker-portal.example/games/iron-front-liberation-1944/");
    }
}
