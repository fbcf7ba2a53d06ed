/*
 * Registers DayZ as an Arma-engine application with FreeTrack head-tracking output. It builds
 * exactly the same defaults as the Arma 2 class, with ±0.25 gaze yaw and pitch and combined
 * gaze-head mode. It loads the persisted settings under the type name "DayZ" with those defaults
 * as fallback and wraps them in a FreeTrack HID feature. Then it clamps the loaded gaze ranges and
 * pins the default gradients. Only the identity, process names and profile naming differ.
 */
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

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications
{
    public class DayZ : ArmaEngineApplication
    {
        /// <summary>
        /// The result of hidMapperFactory must be an InfiniteScreenHidFeature, or the cast further
        /// down throws.
        /// </summary>
        public DayZ(Func<FreeTrack, InfiniteScreenHidSettings, FreeTrackHidFeature> hidMapperFactory, Func<double, FreeTrack> freeTrackFactory, TobiiTracker tobiiTracker, ILegacySettingsSerializer settingsSerializer, IProcessEventSource processEventSource, ISettingsPersistence settingsPersistence, IUsageStatisticsRecorder usageStatisticsRecorder, IInstalledApplicationsRepository installedApplicationsRepository)
            : base(processEventSource, settingsSerializer, settingsPersistence, usageStatisticsRecorder, installedApplicationsRepository, "DayZ")
        {
            SensitivityGradient defaultGazeViewSensitivityGradient = new SensitivityGradient(0.15, 2, 0.8, 0, 1);
            DoubleValueRange defaultGazeViewHorizontalRange = new DoubleValueRange(-0.25, 0.25);
            DoubleValueRange defaultGazeViewVerticalRange = new DoubleValueRange(-0.25, 0.25);
            const double defaultGazeTrackingSmoothingFactor = 0.4;

            // Head gradient default; it is reassigned after loading so that a reset returns to
            // these values.
            SensitivityGradient defaultHeadViewSensitivityGradient = new SensitivityGradient(0.75, 1.25, 0.5, 0.02, 1);
            const double defaultHeadTrackingSmoothingFactor = 1;

            InfiniteScreenHidSettings defaultInfiniteScreenSettings = new InfiniteScreenHidSettings(defaultGazeViewSensitivityGradient, defaultGazeTrackingSmoothingFactor, defaultGazeViewHorizontalRange, defaultGazeViewVerticalRange, defaultGazeViewHorizontalRange, defaultGazeViewVerticalRange, defaultHeadViewSensitivityGradient, defaultHeadTrackingSmoothingFactor);

            defaultInfiniteScreenSettings.GazeViewMode = GazeViewMode.GazeHeadCombined;
            // Head view defaults to Absolute only when the tracker supports head pose; otherwise
            // it defaults to None.
            defaultInfiniteScreenSettings.HeadViewMode = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? HeadViewMode.Absolute : HeadViewMode.None;
            // The settings key is GetType().Name, so settings persisted under this class name are
            // what get loaded. freeTrackFactory is called with 1.
            InfiniteScreenFeature = (InfiniteScreenHidFeature) hidMapperFactory.Invoke(freeTrackFactory.Invoke(1), settingsSerializer.DeserializeSettings(GetType().Name, InfiniteScreenHidSettings.SerializationName, defaultInfiniteScreenSettings));
            InfiniteScreenFeature.Settings.SupportedGazeViewModes = new[] { GazeViewMode.GazeHeadCombined, GazeViewMode.GazeOnly };
            // Without head-pose support the offered list of head view modes is empty.
            InfiniteScreenFeature.Settings.SupportedHeadViewModes = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? new[] { HeadViewMode.None, HeadViewMode.Absolute, HeadViewMode.AbsoluteMirrored } : Enumerable.Empty<HeadViewMode>();
            InfiniteScreenFeature.Settings.GazeViewSensitivityGradient.DefaultSensitivityGradient = defaultGazeViewSensitivityGradient;
            InfiniteScreenFeature.Settings.DefaultGazeTrackingSmoothingFactor = defaultGazeTrackingSmoothingFactor;

            // Loaded yaw and pitch bounds are passed through Clamp of the ±0.25 defaults.
            InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum = defaultGazeViewHorizontalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum = defaultGazeViewHorizontalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum = defaultGazeViewVerticalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum = defaultGazeViewVerticalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum);

            // The limits are clamped against the same default ranges as the view ranges above.
            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum = defaultGazeViewHorizontalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum = defaultGazeViewHorizontalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum = defaultGazeViewVerticalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum = defaultGazeViewVerticalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum);

            InfiniteScreenFeature.Settings.HeadViewSensitivityGradient.DefaultSensitivityGradient = defaultHeadViewSensitivityGradient;
            InfiniteScreenFeature.Settings.DefaultHeadTrackingSmoothingFactor = defaultHeadTrackingSmoothingFactor;
        }

        /// <summary>
        /// A fixed identity that distinguishes DayZ from the other supported games.
        /// </summary>
        public override Guid Guid => new Guid("EE03AC89-E87E-46C2-A27F-B75C12501532");

        protected override string WindowsRegistryUninstallDisplayName => "DayZ";

        /// <summary>
        /// Two process names are listed, so a process named either "dayz" or "dayz_x64" is matched.
        /// </summary>
        public override IEnumerable<string> ProcessNames => new[] { "dayz", "dayz_x64" };

        /// <summary>
        /// Profile directory and file-name ending are supplied to ArmaEngineApplication for finding
        /// the DayZ user profile.
        /// </summary>
        protected override string UserProfileDirectoryName => "DayZ";

        protected override string UserProfileFileNameEnding => "DayZProfile";

        public override Uri WebPage => new Uri("https://vendor.example/games/dayz/");
    }
}
