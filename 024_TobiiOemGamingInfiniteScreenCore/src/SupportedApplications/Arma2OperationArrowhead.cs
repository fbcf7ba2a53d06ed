/*
 * Registers Arma 2: Operation Arrowhead as an Arma-engine application whose head-tracking output
 * goes through FreeTrack. The constructor sets default gaze and head settings and loads any
 * persisted settings, using the defaults as the fallback. It then wraps those settings in a
 * FreeTrack HID feature and stores it in InfiniteScreenFeature. Finally it pins the default
 * gradients and smoothing factors and clamps the loaded gaze ranges. The Guid, process name,
 * uninstall display name and user-profile names are fixed values that the shared base machinery
 * consumes.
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
    /// <summary>
    /// Support for Arma 2: Operation Arrowhead
    /// </summary>
    /// <seealso cref="ArmaEngineApplication" />
    public class Arma2OperationArrowhead : ArmaEngineApplication
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Arma2OperationArrowhead"/> class.
        /// </summary>
        /// <param name="hidMapperFactory">The HID mapper factory.</param>
        /// <param name="freeTrackFactory">The free track factory.</param>
        /// <param name="tobiiTracker">The tobii tracker.</param>
        /// <param name="settingsSerializer">The settings serializer.</param>
        /// <param name="processEventSource">The process event source.</param>
        /// <param name="settingsPersistence">The settings persistence.</param>
        /// <param name="usageStatisticsRecorder">The usage statistics recorder.</param>
        /// <param name="installedApplicationsRepository">The installed applications repository.</param>
        public Arma2OperationArrowhead(Func<FreeTrack, InfiniteScreenHidSettings, FreeTrackHidFeature> hidMapperFactory, Func<double, FreeTrack> freeTrackFactory, TobiiTracker tobiiTracker, ILegacySettingsSerializer settingsSerializer, IProcessEventSource processEventSource, ISettingsPersistence settingsPersistence, IUsageStatisticsRecorder usageStatisticsRecorder, IInstalledApplicationsRepository installedApplicationsRepository)
            : base(processEventSource, settingsSerializer, settingsPersistence, usageStatisticsRecorder, installedApplicationsRepository, "Arma 2 Operation Arrowhead")
        {
            // Default gaze gradient; it is kept so that it can be reassigned as the reset target
            // once the persisted settings are loaded.
            SensitivityGradient defaultGazeViewSensitivityGradient = new SensitivityGradient(0.15, 2, 0.8, 0, 1);
            // Yaw and pitch both default to ±0.25, and these two ranges also serve as the bounds
            // for the clamping further down.
            DoubleValueRange defaultGazeViewHorizontalRange = new DoubleValueRange(-0.25, 0.25);
            DoubleValueRange defaultGazeViewVerticalRange = new DoubleValueRange(-0.25, 0.25);
            const double defaultGazeTrackingSmoothingFactor = 0.4;

            SensitivityGradient defaultHeadViewSensitivityGradient = new SensitivityGradient(0.75, 1.25, 0.5, 0.02, 1);
            const double defaultHeadTrackingSmoothingFactor = 1;

            // The horizontal and vertical ranges are each passed twice, once as the view range and
            // once as its limits, so both start out identical.
            InfiniteScreenHidSettings defaultInfiniteScreenSettings = new InfiniteScreenHidSettings(defaultGazeViewSensitivityGradient, defaultGazeTrackingSmoothingFactor, defaultGazeViewHorizontalRange, defaultGazeViewVerticalRange, defaultGazeViewHorizontalRange, defaultGazeViewVerticalRange, defaultHeadViewSensitivityGradient, defaultHeadTrackingSmoothingFactor);

            defaultInfiniteScreenSettings.GazeViewMode = GazeViewMode.GazeHeadCombined;
            // Absolute head view is only the default when the tracker reports head-pose support;
            // otherwise head view starts as None.
            defaultInfiniteScreenSettings.HeadViewMode = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? HeadViewMode.Absolute : HeadViewMode.None;
            // The FreeTrack instance comes from freeTrackFactory(1) and is evaluated before the
            // settings are deserialized. The settings are keyed by the runtime type name, so they
            // are stored per game. The cast throws if the factory returns a feature that is not an
            // InfiniteScreenHidFeature.
            InfiniteScreenFeature = (InfiniteScreenHidFeature) hidMapperFactory.Invoke(freeTrackFactory.Invoke(1), settingsSerializer.DeserializeSettings(GetType().Name, InfiniteScreenHidSettings.SerializationName, defaultInfiniteScreenSettings));
            InfiniteScreenFeature.Settings.SupportedGazeViewModes = new[] { GazeViewMode.GazeHeadCombined, GazeViewMode.GazeOnly };
            // Without head-pose support no head view modes are offered at all, not even None.
            InfiniteScreenFeature.Settings.SupportedHeadViewModes = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? new[] { HeadViewMode.None, HeadViewMode.Absolute, HeadViewMode.AbsoluteMirrored } : Enumerable.Empty<HeadViewMode>();
            // The defaults are assigned after loading, so a reset returns to the values in this
            // constructor whatever was persisted.
            InfiniteScreenFeature.Settings.GazeViewSensitivityGradient.DefaultSensitivityGradient = defaultGazeViewSensitivityGradient;
            InfiniteScreenFeature.Settings.DefaultGazeTrackingSmoothingFactor = defaultGazeTrackingSmoothingFactor;

            // Each persisted bound is passed through Clamp against the default range. For example,
            // a stored yaw maximum of 0.4 is checked against the ±0.25 default.
            InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum = defaultGazeViewHorizontalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum = defaultGazeViewHorizontalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum = defaultGazeViewVerticalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum = defaultGazeViewVerticalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum);

            // The range limits get the same treatment as the ranges, against the same default
            // ranges.
            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum = defaultGazeViewHorizontalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum = defaultGazeViewHorizontalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum = defaultGazeViewVerticalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum = defaultGazeViewVerticalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum);

            InfiniteScreenFeature.Settings.HeadViewSensitivityGradient.DefaultSensitivityGradient = defaultHeadViewSensitivityGradient;
            InfiniteScreenFeature.Settings.DefaultHeadTrackingSmoothingFactor = defaultHeadTrackingSmoothingFactor;
        }

        #endregion Constructors

        #region Properties Implementation of GameBase<InfiniteScreenHidSettings>

        /// <summary>
        /// A fixed identity for this game; changing it would separate the game from anything
        /// already recorded under the old value.
        /// </summary>
        public override Guid Guid => new Guid("DD03CDDE-CA76-454E-9B64-796D274CE7C8");

        protected override string WindowsRegistryUninstallDisplayName => "Arma 2: Operation Arrowhead";

        /// <summary>
        /// Only the "ArmA2OA" process is matched for this game.
        /// </summary>
        public override IEnumerable<string> ProcessNames => new[] { "ArmA2OA" };

        #endregion Properties Implementation of GameBase<InfiniteScreenHidSettings>

        #region Properties Overrides of ArmaEngineApplication

        /// <summary>
        /// This directory name and the file-name ending below are handed to ArmaEngineApplication
        /// for locating the user profile.
        /// </summary>
        protected override string UserProfileDirectoryName => "ArmA 2";

        protected override string UserProfileFileNameEnding => "ArmA2OAProfile";

        #endregion Properties Overrides of ArmaEngineApplication

        #region Properties Overrides of SupportedGameBase<InfiniteScreenHidSettings>

        public override Uri WebPage => new Uri("https://vendor.example/games/arma-2-operation-arrowhead/");

        #endregion Properties Overrides of SupportedGameBase<InfiniteScreenHidSettings>
    }
}
