/*
 * Configures a supported application on the Arma engine base class, with view output going through
 * a FreeTrack mapper. The constructor builds defaults with a narrow pitch range, loads saved
 * settings keyed by the class's runtime name, and passes them with a new FreeTrack instance to the
 * mapper factory. It then bounds the loaded gaze ranges and records the defaults on the loaded
 * settings. Only two gaze modes are offered, and head pose support decides which one is the
 * default. The other members supply the process name, registry display name, user profile naming
 * and a web page to the base class.
 */
using System;
using System.Collections.Generic;
using Autofac;
using Tobii.Common.Logging;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Statistics;
using Tobii.Oem.Gaming.GameHub.Domain;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid.HidMappers;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Enums;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications
{
    public class TakeOnHelicopters : ArmaEngineApplication
    {
        /// <summary>
        /// The mapper factory receives a FreeTrack created by the second factory together with the
        /// loaded settings; the display name goes to the base.
        /// </summary>
        public TakeOnHelicopters(Func<FreeTrack, InfiniteScreenHidSettings, FreeTrackHidFeature> hidMapperFactory,
                                            Func<double, FreeTrack> freeTrackFactory,
                                            TobiiTracker tobiiTracker,
                                            ILegacySettingsSerializer settingsSerializer,
                                            IProcessEventSource processEventSource,
                                            ISettingsPersistence settingsPersistence,
                                            IUsageStatisticsRecorder usageStatisticsRecorder,
                                            IInstalledApplicationsRepository installedApplicationsRepository) :

            base(processEventSource, settingsSerializer, settingsPersistence, usageStatisticsRecorder, installedApplicationsRepository, "Take On Helicopters")
        {
            // The yaw default range -0.42..0.42 is three times the pitch limit range -0.14..0.14
            // (0.14 × 3 = 0.42). Gaze smoothing defaults to 0.4, and the head gradient differs
            // from the gaze gradient.
            var defaultGazeViewSensitivityGradient = new SensitivityGradient(0.15, 2, 0.8, 0, 1);
            var defaultGazeViewRange = new DoubleValueRange(-0.42, 0.42);
            var defaultGazeViewRangeLimits = new DoubleValueRange(-0.14, 0.14);
            var defaultGazeTrackingSmoothingFactor = 0.4;
            var defaultHeadViewSensitivityGradient = new SensitivityGradient(0.75, 1.25, 0.5, 0.02, 1);
            var defaultHeadTrackingSmoothingFactor = 1;

            var defaultSettings = new InfiniteScreenHidSettings(defaultGazeViewSensitivityGradient, defaultGazeTrackingSmoothingFactor, defaultGazeViewRange, defaultGazeViewRangeLimits, defaultGazeViewRange, defaultGazeViewRangeLimits, defaultHeadViewSensitivityGradient, defaultHeadTrackingSmoothingFactor);

            // With head pose the default is TopConfiguration and without it OffTopConfiguration;
            // both are in the supported list set below, so the default is always an offered mode.
            defaultSettings.GazeViewMode = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? GazeViewMode.TopConfiguration : GazeViewMode.OffTopConfiguration;
            defaultSettings.HeadViewMode = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? HeadViewMode.YawOnly : HeadViewMode.Off;

            // Saved settings are looked up by GetType().Name, with defaultSettings as the fallback
            // for the serializer.
            InfiniteScreenFeature =
                hidMapperFactory.Invoke(freeTrackFactory.Invoke((double)WindowSize.InGameChromeless1280X1024),
                    settingsSerializer.DeserializeSettings(GetType().Name, InfiniteScreenHidSettings.SerializationName, defaultSettings));

            // Both gaze modes are offered whatever the tracker supports. Head modes are Off,
            // YawOnly and YawAndPitch with head pose support, and an empty array otherwise.
            InfiniteScreenFeature.Settings.SupportedGazeViewModes = new List<GazeViewMode> { GazeViewMode.TopConfiguration, GazeViewMode.OffTopConfiguration };
            InfiniteScreenFeature.Settings.SupportedHeadViewModes = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? new[] { HeadViewMode.Off, HeadViewMode.YawOnly, HeadViewMode.YawAndPitch } : new HeadViewMode[] { };

            // These are application defaults. They may be overwritten by a saved no user setting.
            InfiniteScreenFeature.Settings.GazeViewSensitivityGradient.DefaultSensitivityGradient = defaultGazeViewSensitivityGradient;
            InfiniteScreenFeature.Settings.DefaultGazeTrackingSmoothingFactor = defaultGazeTrackingSmoothingFactor;
            // Loaded yaw values go through Clamp with -0.42..0.42 and pitch values with
            // -0.14..0.14, so the pitch bounds are the narrower ones here.
            InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum = defaultGazeViewRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum = defaultGazeViewRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum = defaultGazeViewRangeLimits.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum = defaultGazeViewRangeLimits.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum);

            // The yaw limits use the wider yaw default range and the pitch limits the narrower
            // limits range, the same pairing as above.
            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum = defaultGazeViewRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum = defaultGazeViewRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum = defaultGazeViewRangeLimits.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum = defaultGazeViewRangeLimits.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum);

            InfiniteScreenFeature.Settings.HeadViewSensitivityGradient.DefaultSensitivityGradient = defaultHeadViewSensitivityGradient;
            InfiniteScreenFeature.Settings.DefaultHeadTrackingSmoothingFactor = defaultHeadTrackingSmoothingFactor;
        }

        /// <summary>
        /// The text is constant, so each read yields the same identifier.
        /// </summary>
        public override Guid Guid => new Guid("4A7237D1-AA5F-4FA4-943A-C5622BD2A4D0");

        protected override string WindowsRegistryUninstallDisplayName => "Take On Helicopters";

        /// <summary>
        /// The matched process name differs from the display name used for the registry lookup.
        /// </summary>
        public override IEnumerable<string> ProcessNames => new[] { "TakeOnH" };

        /// <summary>
        /// The profile directory name and file name ending are overrides consumed by the Arma
        /// engine base class; this class supplies only the strings.
        /// </summary>
        protected override string UserProfileDirectoryName => "Take On Helicopters";

        protected override string UserProfileFileNameEnding => "TakeOnHProfile";

        /// <summary>
        /// Returns a fixed Uri, built anew on each read.
        /// </summary>
        public override Uri WebPage => new Uri("https://eyetracking-titles.example/take-on-helicopters/");
    }
}
