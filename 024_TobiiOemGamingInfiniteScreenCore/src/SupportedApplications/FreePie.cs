/*
 * Sets up a supported application that is always reported as installed, with the current working
 * directory as its install location, and whose view output goes through a FreeTrack mapper. The
 * constructor builds default view settings. It loads any saved settings stored under this class's
 * runtime name, using those defaults as the fallback, and hands them with a new FreeTrack instance
 * to the mapper factory. It then bounds the loaded gaze ranges and records the application
 * defaults on the loaded settings. Head view modes are offered only when the tracker reports head
 * pose support, and the remaining members are constant identity values and install checks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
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
    public class FreePie : SupportedHidApplication
    {
        /// <summary>
        /// Two factories are taken so that a FreeTrack instance can be created first and then
        /// passed into the mapper factory together with the loaded settings; the base receives the
        /// display name for this application.
        /// </summary>
        public FreePie(Func<FreeTrack, InfiniteScreenHidSettings, FreeTrackHidFeature> hidMapperFactory,
                                     Func<double, FreeTrack> freeTrackFactory,
                                     TobiiTracker tobiiTracker,
                                     ILegacySettingsSerializer settingsSerializer,
                                     IProcessEventSource processEventSource,
                                     ISettingsPersistence settingsPersistence,
                                     IUsageStatisticsRecorder usageStatisticsRecorder,
                                     IInstalledApplicationsRepository installedApplicationsRepository) :

            base(processEventSource, settingsSerializer, settingsPersistence, usageStatisticsRecorder, installedApplicationsRepository, "FreePIE")
        {
            // Gaze and head use the same gradient arguments here, and the yaw range and the limit
            // range both default to -0.5..0.5, so in this class the range and its limits are
            // equal.
            var defaultGazeViewSensitivityGradient = new SensitivityGradient(1, 1, 0.5, 0, 1);
            var defaultGazeViewRange = new DoubleValueRange(-0.5, 0.5);
            var defaultGazeViewRangeLimits = new DoubleValueRange(-0.5, 0.5);
            var defaultGazeTrackingSmoothingFactor = 1.0;
            var defaultHeadViewSensitivityGradient = new SensitivityGradient(1, 1, 0.5, 0, 1);
            var defaultHeadTrackingSmoothingFactor = 1;

            // The same two DoubleValueRange instances are passed twice, once for each axis: the
            // range in both range slots and the limits in both limit slots.
            var defaultSettings = new InfiniteScreenHidSettings(defaultGazeViewSensitivityGradient, defaultGazeTrackingSmoothingFactor, defaultGazeViewRange, defaultGazeViewRangeLimits, defaultGazeViewRange, defaultGazeViewRangeLimits, defaultHeadViewSensitivityGradient, defaultHeadTrackingSmoothingFactor);

            // The gaze mode default does not depend on head pose support, unlike the head mode
            // default on the next line.
            defaultSettings.GazeViewMode = GazeViewMode.ZoomToGazePointHeadPoseEuler;
            defaultSettings.HeadViewMode = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? HeadViewMode.YawOnly : HeadViewMode.Off;

            // Saved settings are keyed by GetType().Name, so a subclass would read a different
            // entry, and defaultSettings is the fallback given to the serializer. The window size
            // enum value is cast to double to suit the FreeTrack factory.
            InfiniteScreenFeature = hidMapperFactory.Invoke(freeTrackFactory.Invoke((double)WindowSize.InGameChromeless1280X1024),
                    settingsSerializer.DeserializeSettings(GetType().Name, InfiniteScreenHidSettings.SerializationName, defaultSettings));

            // Every GazeViewMode value is offered. Head modes are all HeadViewMode values only
            // with head pose support; otherwise the sequence is empty, which matches the Off
            // default chosen when head pose is missing.
            InfiniteScreenFeature.Settings.SupportedGazeViewModes = Enum.GetValues(typeof(GazeViewMode)).Cast<GazeViewMode>();
            InfiniteScreenFeature.Settings.SupportedHeadViewModes = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? Enum.GetValues(typeof(HeadViewMode)).Cast<HeadViewMode>() : Enumerable.Empty<HeadViewMode>();

            // These are application defaults. They may be overwritten by a saved no user setting.
            InfiniteScreenFeature.Settings.GazeViewSensitivityGradient.DefaultSensitivityGradient = defaultGazeViewSensitivityGradient;
            InfiniteScreenFeature.Settings.DefaultGazeTrackingSmoothingFactor = defaultGazeTrackingSmoothingFactor;
            // This runs after deserialization, so values read from saved settings pass through
            // Clamp. Yaw values go through defaultGazeViewRange and pitch values through
            // defaultGazeViewRangeLimits, and both are -0.5..0.5 here.
            InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum = defaultGazeViewRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum = defaultGazeViewRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum = defaultGazeViewRangeLimits.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum = defaultGazeViewRangeLimits.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum);

            // The limit ranges go through the same Clamp calls, yaw with the range default and
            // pitch with the limits default.
            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum = defaultGazeViewRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum = defaultGazeViewRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum = defaultGazeViewRangeLimits.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum = defaultGazeViewRangeLimits.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum);

            InfiniteScreenFeature.Settings.HeadViewSensitivityGradient.DefaultSensitivityGradient = defaultHeadViewSensitivityGradient;
            InfiniteScreenFeature.Settings.DefaultHeadTrackingSmoothingFactor = defaultHeadTrackingSmoothingFactor;
        }

        /// <summary>
        /// A new Guid is parsed on each read, but the text is constant, so the identifier stays the
        /// same.
        /// </summary>
        public override Guid Guid => new Guid("054AC7F7-2E93-450A-8409-FA06FC0CB28A");

        public override IEnumerable<string> ProcessNames => new[] { "FreePIE" };

        protected override string WindowsRegistryUninstallDisplayName => "FreePIE";

        /// <summary>
        /// Installation and config file availability are reported as true without any check.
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
        /// Ignores the lookup argument and returns a DirectoryInfo for ".", which resolves against
        /// the process's current working directory.
        /// </summary>
        public override DirectoryInfo DetectInstallLocation(Dictionary<string, IInstalledApplicationInformation> gamelookup = null) => new DirectoryInfo(".");
    }
}
