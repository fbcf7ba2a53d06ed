/*
 * Sets up the default tracking settings for one game and supplies the fixed identifiers its engine
 * base class asks for. The constructor builds a default InfiniteScreenHidSettings and passes it to
 * the settings serializer under this class's type name. It then combines the returned settings
 * with a new FreeTrack instance into the hid feature, using the two injected factories. Once the
 * settings are loaded, it reassigns the supported modes and default values from code and clamps
 * the stored yaw and pitch bounds to the default ranges. The remaining overrides return constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tobii.Common.Logging;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Statistics;
using Tobii.Oem.Gaming.GameHub.Domain;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid.HidMappers;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Enums;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications
{
    public class Arma2 : ArmaEngineApplication
    {
        /// <summary>
        /// Both Func parameters are factories. The FreeTrack one takes a single double, and the
        /// feature one pairs a FreeTrack with a settings object. The container registers both
        /// products per dependency, so each game instance gets its own objects.
        /// </summary>
        public Arma2(Func<FreeTrack, InfiniteScreenHidSettings, FreeTrackHidFeature> hidMapperFactory, Func<double, FreeTrack> freeTrackFactory, TobiiTracker tobiiTracker, ILegacySettingsSerializer settingsSerializer, IProcessEventSource processEventSource, ISettingsPersistence settingsPersistence, IUsageStatisticsRecorder usageStatisticsRecorder, IInstalledApplicationsRepository installedApplicationsRepository) 
            : base(processEventSource, settingsSerializer, settingsPersistence, usageStatisticsRecorder, installedApplicationsRepository, "Arma 2")
        {
            // These locals do two jobs: they are the defaults handed to the serializer, and they
            // are the values reassigned after loading. Changing one therefore changes both the
            // first-run settings and the stored defaults.
            var sensitivityGradient = new SensitivityGradient(0.15, 2.0, 0.8, 0.0, 1.0);
            // One yaw range and one pitch range serve as both the view ranges and their limits in
            // the settings constructor below.
            var gazeViewYawRangeSetting = new DoubleValueRange(-0.25, 0.25);
            var gazeViewPitchRangeSetting = new DoubleValueRange(-0.25, 0.25);
            double gazeTrackingSmoothingFactorSetting = 0.4;
            var headViewSensitivityGradient = new SensitivityGradient(0.75, 1.25, 0.5, 0.02, 1.0);
            double headViewSmoothingFactorSetting = 1.0;
            var defaultSettings = new InfiniteScreenHidSettings(sensitivityGradient, gazeTrackingSmoothingFactorSetting, gazeViewYawRangeSetting, gazeViewPitchRangeSetting, gazeViewYawRangeSetting, gazeViewPitchRangeSetting, headViewSensitivityGradient, headViewSmoothingFactorSetting);
            defaultSettings.GazeViewMode = GazeViewMode.FreeLookCameraControl;
            // Head view is on by default only when the tracker reports head pose support;
            // otherwise the default is Disabled.
            defaultSettings.HeadViewMode = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? HeadViewMode.HeadRotation : HeadViewMode.Disabled;
            // The feature's settings are whatever DeserializeSettings returns for this type name
            // and key, with defaultSettings passed in. Every line after this edits that returned
            // object, not defaultSettings. The FreeTrack instance is built with 2π.
            InfiniteScreenFeature = hidMapperFactory(freeTrackFactory(2 * Math.PI), settingsSerializer.DeserializeSettings(GetType().Name, InfiniteScreenHidSettings.SerializationName, defaultSettings));
            // The supported modes are assigned from code after loading, so they never come from
            // stored data. On a tracker without head pose, the head mode list is empty.
            InfiniteScreenFeature.Settings.SupportedGazeViewModes = new[] { GazeViewMode.FreeLookCameraControl, GazeViewMode.MouseEmulation };
            InfiniteScreenFeature.Settings.SupportedHeadViewModes = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? new[] { HeadViewMode.Disabled, HeadViewMode.HeadRotation, HeadViewMode.HeadRotationAndPosition } : Enumerable.Empty<HeadViewMode>();
            // The defaults are reassigned after loading so they always match the constants above,
            // whatever the serializer returned.
            InfiniteScreenFeature.Settings.GazeViewSensitivityGradient.DefaultSensitivityGradient = sensitivityGradient;
            InfiniteScreenFeature.Settings.DefaultGazeTrackingSmoothingFactor = gazeTrackingSmoothingFactorSetting;
            // Each loaded bound goes through Clamp of the matching -0.25..0.25 range. For example,
            // a stored yaw maximum of 0.4 comes back as 0.25, while 0.1 stays 0.1. Both the
            // current ranges and their limits are treated this way.
            InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum = gazeViewYawRangeSetting.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum = gazeViewYawRangeSetting.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum = gazeViewPitchRangeSetting.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum = gazeViewPitchRangeSetting.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum);
            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum = gazeViewYawRangeSetting.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum = gazeViewYawRangeSetting.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum = gazeViewPitchRangeSetting.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum = gazeViewPitchRangeSetting.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum);
            InfiniteScreenFeature.Settings.HeadViewSensitivityGradient.DefaultSensitivityGradient = headViewSensitivityGradient;
            InfiniteScreenFeature.Settings.DefaultHeadTrackingSmoothingFactor = headViewSmoothingFactorSetting;
        }

        /// <summary>
        /// Builds a new Guid on every call, but always with the same value, so comparisons by value
        /// stay stable.
        /// </summary>
        public override Guid Guid
        {
            get { return new Guid("80668153-1694-4BBB-9724-BFF25201AC63"); }
        }

        protected override string WindowsRegistryUninstallDisplayName
        {
            get { return "Arma 2"; }
        }

        /// <summary>
        /// A single process name for this game.
        /// </summary>
        public override IEnumerable<string> ProcessNames
        {
            get
            {
                return new[] { "ArmA2" };
            }
        }

        protected override string UserProfileDirectoryName
        {
            get { return "ArmA 2"; }
        }

        protected override string UserProfileFileNameEnding
        {
            get { return "ArmA2Profile"; }
        }

        public override Uri WebPage
        {
            get { return new Uri("https://gamehubsite.example/games/arma-2/"); }
        }
    }
}
