/*
 * Sets up a supported application whose output goes to a virtual joystick mapper rather than
 * FreeTrack, with a driver installation detector forwarded to the base. The constructor builds
 * defaults and loads saved settings keyed by the class's runtime name. It passes them to the
 * mapper factory, bounds the loaded gaze ranges and records the defaults. Last, it calls
 * UpdatePrerequisitesStatus. Installation and config availability are reported as true, and the
 * install location is the current working directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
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
using Tobii.Oem.Gaming.VJoyAdapter;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications
{
    public class VJoyMonitor : SupportedVJoyHidApplication
    {
        /// <summary>
        /// Unlike the FreeTrack-based classes, the mapper factory takes only the settings; the
        /// extra detector parameter is used only by passing it to the base.
        /// </summary>
        public VJoyMonitor(Func<InfiniteScreenHidSettings, VJoyHidFeature> hidMapperFactory,
                                     TobiiTracker tobiiTracker,
                                     ILegacySettingsSerializer settingsSerializer,
                                     IProcessEventSource processEventSource,
                                     ISettingsPersistence settingsPersistence,
                                     IUsageStatisticsRecorder usageStatisticsRecorder,
                                     IInstalledApplicationsRepository installedApplicationsRepository,
                                     IVJoyDriverInstallationDetector driverInstallationDetector) :

            base(processEventSource, settingsSerializer, settingsPersistence, usageStatisticsRecorder, installedApplicationsRepository, driverInstallationDetector, "VJoy Monitor")
        {
            var defaultGazeViewSensitivityGradient = new SensitivityGradient(1, 1, 0.5, 0, 1);
            var defaultGazeViewRange = new DoubleValueRange(-0.5, 0.5);
            // The pitch range and its limits default to -0.25..0.25, half the width of the yaw
            // range -0.5..0.5.
            var defaultGazeViewRangeLimits = new DoubleValueRange(-0.25, 0.25);
            var defaultGazeTrackingSmoothingFactor = 1.0;
            var defaultHeadViewSensitivityGradient = new SensitivityGradient(1, 1, 0.5, 0, 1);
            var defaultHeadTrackingSmoothingFactor = 1;

            var defaultSettings = new InfiniteScreenHidSettings(defaultGazeViewSensitivityGradient, defaultGazeTrackingSmoothingFactor, defaultGazeViewRange, defaultGazeViewRangeLimits, defaultGazeViewRange, defaultGazeViewRangeLimits, defaultHeadViewSensitivityGradient, defaultHeadTrackingSmoothingFactor);

            // The gaze mode default is fixed, and only the head mode default depends on head pose
            // support.
            defaultSettings.GazeViewMode = GazeViewMode.ZoomToGazePointHeadPoseEuler;
            defaultSettings.HeadViewMode = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? HeadViewMode.YawOnly : HeadViewMode.Off;

            // Settings are keyed by GetType().Name, with defaultSettings as the serializer's
            // fallback, and then handed to the mapper factory.
            InfiniteScreenFeature =
                    hidMapperFactory.Invoke(settingsSerializer.DeserializeSettings(GetType().Name, InfiniteScreenHidSettings.SerializationName, defaultSettings));

            // Every GazeViewMode value is offered. Head modes are all HeadViewMode values only
            // with head pose support, and an empty sequence otherwise.
            InfiniteScreenFeature.Settings.SupportedGazeViewModes = Enum.GetValues(typeof(GazeViewMode)).Cast<GazeViewMode>();
            InfiniteScreenFeature.Settings.SupportedHeadViewModes = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? Enum.GetValues(typeof(HeadViewMode)).Cast<HeadViewMode>() : Enumerable.Empty<HeadViewMode>();

            // These are application defaults. They may be overwritten by a saved no user setting.
            InfiniteScreenFeature.Settings.GazeViewSensitivityGradient.DefaultSensitivityGradient = defaultGazeViewSensitivityGradient;
            InfiniteScreenFeature.Settings.DefaultGazeTrackingSmoothingFactor = defaultGazeTrackingSmoothingFactor;
            // Loaded yaw values go through Clamp with -0.5..0.5 and pitch values with -0.25..0.25.
            InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum = defaultGazeViewRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum = defaultGazeViewRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum = defaultGazeViewRangeLimits.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum = defaultGazeViewRangeLimits.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum);

            // The limits use the same pairing as the ranges: yaw with the wider default and pitch
            // with the narrower one.
            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum = defaultGazeViewRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum = defaultGazeViewRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum = defaultGazeViewRangeLimits.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum = defaultGazeViewRangeLimits.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum);

            InfiniteScreenFeature.Settings.HeadViewSensitivityGradient.DefaultSensitivityGradient = defaultHeadViewSensitivityGradient;
            InfiniteScreenFeature.Settings.DefaultHeadTrackingSmoothingFactor = defaultHeadTrackingSmoothingFactor;

            // Called last, once InfiniteScreenFeature and all its settings are assigned, so
            // whatever it reads from them is already in place.
            UpdatePrerequisitesStatus();
        }

        /// <summary>
        /// Each read parses the same constant text, so the identifier is stable.
        /// </summary>
        public override Guid Guid => new Guid("DA35D644-505A-46A2-8218-BB9707031117");

        /// <summary>
        /// The matched process name differs from the registry display name on the next line.
        /// </summary>
        public override IEnumerable<string> ProcessNames => new[] { "JoyMonitor" };
        protected override string WindowsRegistryUninstallDisplayName => "VJoy Monitor";

        /// <summary>
        /// Installation and config availability are reported as true without any check.
        /// </summary>
        public override bool IsInstalled => true;

        public override bool IsConfigFileAvailable => true;
        /// <summary>
        /// Accepts any directory and leaves the ref argument unchanged.
        /// </summary>
        protected override bool IsInstallLocationValid(ref DirectoryInfo directory)
        {
            return true;
        }

        /// <summary>
        /// Ignores the lookup and returns a DirectoryInfo for ".", which is relative to the current
        /// working directory.
        /// </summary>
        public override DirectoryInfo DetectInstallLocation(Dictionary<string, IInstalledApplicationInformation> gamelookup = null) => new DirectoryInfo(".");
    }
}
