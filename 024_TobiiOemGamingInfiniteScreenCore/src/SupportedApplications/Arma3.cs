/*
 * Sets up eye-tracking view control for one game on the shared engine base. The constructor builds
 * default gaze and head-view settings, loads any saved settings over them through the serializer,
 * and wraps the result in a FreeTrack-based feature from the injected factories. It then restores
 * the defaults and clamps the loaded view ranges. The overrides supply the process names, profile
 * folder names and profile file ending that the base class uses to find install folders and
 * profile files. EnableFreeTrack rewrites each profile file found so that its freeTrackClass block
 * is switched on.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.RegularExpressions;
    using Tobii.Oem.Gaming.Common;
    using Tobii.Oem.Gaming.Common.Statistics;
    using Tobii.Oem.Gaming.GameHub.Domain;
    using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
    using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
    using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
    using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid.HidMappers;
    using Tobii.Oem.Gaming.InfiniteScreen.Core.Enums;
    using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;

    public class Arma3 : ArmaEngineApplication
    {
        public Arma3(
            Func<FreeTrack, InfiniteScreenHidSettings, FreeTrackHidFeature> hidMapperFactory,
            Func<double, FreeTrack> freeTrackFactory,
            TobiiTracker tobiiTracker,
            ILegacySettingsSerializer settingsSerializer,
            IProcessEventSource processEventSource,
            ISettingsPersistence settingsPersistence,
            IUsageStatisticsRecorder usageStatisticsRecorder,
            IInstalledApplicationsRepository installedApplicationsRepository)
            : base(processEventSource, settingsSerializer, settingsPersistence, usageStatisticsRecorder, installedApplicationsRepository, "Arma 3")
        {
            // The same gradient and smoothing objects serve first as the initial settings and
            // again below as the stored defaults, so changing a value here changes both.
            var gradient = new SensitivityGradient(0.15, 2.0, 0.8, 0.0, 1.0);

            var yawRange = new DoubleValueRange(-0.25, 0.25);
            var pitchRange = new DoubleValueRange(-0.25, 0.25);
            const double gazeViewSmoothing = 0.4;

            var headViewGradient = new SensitivityGradient(0.75, 1.25, 0.5, 0.02, 1.0);
            const double headViewSmoothing = 1.0;

            // Yaw and pitch ranges are passed twice, once for the working range and once for its
            // limits. Head view starts in RotateOnly only on devices that report head pose
            // support.
            var settings = new InfiniteScreenHidSettings(gradient, gazeViewSmoothing, yawRange, pitchRange, yawRange, pitchRange, headViewGradient, headViewSmoothing)
            {
                GazeViewMode = GazeViewMode.LookAround,
                HeadViewMode = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? HeadViewMode.RotateOnly : HeadViewMode.Disabled
            };

            // GetType().Name is the runtime type's name, so saved settings are looked up under the
            // concrete class. The cast throws InvalidCastException if the factory returns a
            // feature that is not an InfiniteScreenHidFeature.
            InfiniteScreenFeature = (InfiniteScreenHidFeature)hidMapperFactory(freeTrackFactory(1), settingsSerializer.DeserializeSettings(GetType().Name, InfiniteScreenHidSettings.SerializationName, settings));

            InfiniteScreenFeature.Settings.SupportedGazeViewModes = new[] { GazeViewMode.LookAround, GazeViewMode.Disabled };
            // On devices without head pose support the list of head view modes is empty, which
            // matches the Disabled default set above.
            InfiniteScreenFeature.Settings.SupportedHeadViewModes = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? new[] { HeadViewMode.Disabled, HeadViewMode.RotateOnly, HeadViewMode.RotateAndMove } : System.Linq.Enumerable.Empty<HeadViewMode>();

            // Defaults are written after loading, so they come from these constants even when
            // saved settings were found.
            InfiniteScreenFeature.Settings.GazeViewSensitivityGradient.DefaultSensitivityGradient = gradient;
            InfiniteScreenFeature.Settings.DefaultGazeTrackingSmoothingFactor = gazeViewSmoothing;

            // Each bound loaded from saved settings goes through Clamp on the default range of
            // -0.25 to 0.25 before it is kept. The range limits below are handled the same way.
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

        public override Guid Guid => new Guid("505B20D2-3C7C-465A-906A-AED5F7559BF0");

        protected override string WindowsRegistryUninstallDisplayName { get; } = "Arma 3";

        public override IEnumerable<string> ProcessNames => new[] { "arma3", "arma3_x64" };

        protected override string UserProfileDirectoryName { get; } = "Arma 3";

        protected override string UserProfileFileNameEnding { get; } = "Arma3Profile";

        /// <summary>
        /// Replaces the base's space-joined name with a " - Other Profiles" suffix on the profile
        /// directory name.
        /// </summary>
        protected override string CustomProfileDirectoryName => this.UserProfileDirectoryName + " - Other Profiles";

        public override Uri WebPage => new Uri("https://eyetracker-portal.example/games/arma-3/");

        protected override void EnableFreeTrack(FileSystemInfo configFile)
        {
            var configContents = File.ReadAllText(configFile.FullName);
            // Matches only a compact block. Whitespace is allowed around the class keyword, the
            // braces and the statements, but not around '=', and each value must be a single 0 or
            // 1. Any other layout of the block does not match, so a second block is appended.
            var regex = new Regex(@"class\s*freeTrackClass\s*{\s*enabled=[10];\s*ownSettings=[10];\s*};");
            var enabledFreeTrackClass = $"class freeTrackClass{Environment.NewLine}{{{Environment.NewLine}\tenabled=1;{Environment.NewLine}\townSettings=1;{Environment.NewLine}}};";
            // Replace rewrites every matching block into the multi-line form with both values set
            // to 1. The file is written back even when nothing changed.
            if (regex.IsMatch(configContents))
            {
                configContents = regex.Replace(configContents, enabledFreeTrackClass);
            }
            else
            {
                configContents += enabledFreeTrackClass + Environment.NewLine;
            }

            File.WriteAllText(configFile.FullName, configContents);
        }
    }
}
