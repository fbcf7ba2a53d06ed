/*
 * Configures DCS World support by building per-game gaze and head tracking defaults, loading any
 * saved settings over them, and then pulling the loaded settings back inside the default ranges.
 * The constructor holds all the logic. It picks view modes from whether the tracker reports head
 * pose support, and it creates the FreeTrack-based feature through the injected factories. It then
 * overwrites the default gradients and smoothing factors, so the defaults are these values and not
 * whatever was saved. The overridden properties supply fixed identity data: GUID, uninstall
 * display name, process name and web page.
 */
using System;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Statistics;
using System.Collections.Generic;
using System.Linq;
using Tobii.Oem.Gaming.GameHub.Domain;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid.HidMappers;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Enums;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications
{
    public class DcsWorld : DcsWorldApplication
    {
        public DcsWorld(
            Func<FreeTrack, InfiniteScreenHidSettings, FreeTrackHidFeature> hidMapperFactory,
            FreeTrack.Factory freeTrackFactory,
            TobiiTracker tobiiTracker,
            ILegacySettingsSerializer settingsSerializer,
            IProcessEventSource processEventSource,
            ISettingsPersistence settingsPersistence,
            IUsageStatisticsRecorder usageStatisticsRecorder,
            IInstalledApplicationsRepository installedApplicationsRepository)
            : base(
                processEventSource,
                settingsSerializer,
                settingsPersistence,
                usageStatisticsRecorder,
                installedApplicationsRepository,
                "DCS World")
        {

            // These defaults seed new settings and also serve after loading as the reference for
            // defaults and clamping; the yaw range is symmetric around zero.
            var defaultSensitivityGradient = new SensitivityGradient(0.15, 2, 0.8, 0, 1);
            var defaultGazeViewYawRange = new DoubleValueRange(-0.36061550759392528, 0.36061550759392528);
            var defaultGazeViewPitchRange = new DoubleValueRange(-0.25, 0.25);

            var defaultGazeTrackingSmoothingFactor = 0.4;
            var defaultHeadSensitivityGradient = new SensitivityGradient(0.75, 1.25, 0.5, 0.02, 1);
            var defaultHeadTrackingSmoothingFactor = 1;
            // The same yaw and pitch ranges are passed twice, once as the view ranges and once as
            // their limits, so fresh settings start with ranges equal to their limits. The
            // initializer picks WithHead modes with head pose support, and otherwise gaze without
            // head and head view disabled.
            var hidSettings = new InfiniteScreenHidSettings(
                defaultSensitivityGradient,
                defaultGazeTrackingSmoothingFactor,
                defaultGazeViewYawRange,
                defaultGazeViewPitchRange,
                defaultGazeViewYawRange,
                defaultGazeViewPitchRange,
                defaultHeadSensitivityGradient,
                defaultHeadTrackingSmoothingFactor)
            {
                GazeViewMode = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? GazeViewMode.WithHead : GazeViewMode.WithoutHead,
                HeadViewMode = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? HeadViewMode.WithHead : HeadViewMode.Disabled

            };

            // Settings saved under this type's name are deserialized with hidSettings passed as
            // the default value; the three multiples of pi go to the FreeTrack factory unchanged.
            InfiniteScreenFeature = hidMapperFactory(
                    freeTrackFactory(Math.PI, 2 * Math.PI, 4 * Math.PI),
                    settingsSerializer.DeserializeSettings<InfiniteScreenHidSettings>(GetType().Name, InfiniteScreenHidSettings.SerializationName, hidSettings));

            InfiniteScreenFeature.Settings.SupportedGazeViewModes = new[] { GazeViewMode.WithHead, GazeViewMode.WithoutHead };
            // Without head pose support the head view mode list is empty, so no head view mode is
            // offered as supported.
            InfiniteScreenFeature.Settings.SupportedHeadViewModes = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? new[] { HeadViewMode.Disabled, HeadViewMode.WithHead, HeadViewMode.WithoutHead } : Enumerable.Empty<HeadViewMode>();

            //Setting default values
            InfiniteScreenFeature.Settings.GazeViewSensitivityGradient.DefaultSensitivityGradient = defaultSensitivityGradient;
            InfiniteScreenFeature.Settings.DefaultGazeTrackingSmoothingFactor = defaultGazeTrackingSmoothingFactor;

            //Clamping ranges, in case of old settings.
            InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum = defaultGazeViewYawRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum);
            // Each bound is clamped on its own: a stored yaw maximum of 0.5 becomes about 0.3606,
            // a stored pitch minimum of -0.4 becomes -0.25, and values already inside are kept.
            InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum = defaultGazeViewYawRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum = defaultGazeViewPitchRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum = defaultGazeViewPitchRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum);

            // The limits are clamped into the same default ranges as the view ranges themselves.
            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum = defaultGazeViewYawRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum = defaultGazeViewYawRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum = defaultGazeViewPitchRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum = defaultGazeViewPitchRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum);

            //Head view settings compatibility.
            InfiniteScreenFeature.Settings.HeadViewSensitivityGradient.DefaultSensitivityGradient = defaultHeadSensitivityGradient;
            // Like the gaze defaults, these are assigned after loading, so a saved file cannot
            // change which values count as the head defaults.
            InfiniteScreenFeature.Settings.DefaultHeadTrackingSmoothingFactor = defaultHeadTrackingSmoothingFactor;
        }

        public override Guid Guid
        {
            // Built from the same literal on every read, so the value is stable across calls and
            // runs.
            get { return new Guid("461AB415-E589-4C11-BE35-4E15FEAA342C"); }
        }

        protected override string WindowsRegistryUninstallDisplayName
        {
            get { return "DCS World"; }
        }

        public override IEnumerable<string> ProcessNames
        {
            get { return new[] { "DCS" }; }
        }

        public override Uri WebPage
        {
            get { return new Uri("https://tobiigaming.com/games/"); }
        }
    }
}
