/*
 * Adds Flight Simulator X support through a vJoy virtual joystick. The constructor builds gaze and
 * head defaults and loads the persisted settings. It wraps them in a vJoy HID feature, clamps the
 * gaze ranges and then refreshes the prerequisite status. When the configuration files are
 * modified, every controller file that exists, for either the FSX or the FSX-SE variant, is
 * rewritten. In each one, the map for the current vJoy device is emptied except for its Name, and
 * two axis bindings are added that drive view panning. Install locations are accepted only if the
 * base check passes and the directory holds the game executable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Extensions;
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
    /// <summary>
    /// Support for Microsoft Flight Simulator X
    /// </summary>
    /// <seealso cref="Tobii.Oem.Gaming.GameHub.Domain.SupportedHid.SupportedVJoyHidApplication" />
    public class FlightSimulatorX : SupportedVJoyHidApplication
    {
        #region Constants

        private const string ControllerConfigurationFile = "Standard.xml";

        #endregion Constants

        /// <summary>
        /// The two candidate controller files cover the standard edition and the Steam edition,
        /// both under the user's roaming AppData. The paths are resolved once, when the instance is
        /// constructed.
        /// </summary>
        private readonly IEnumerable<string> _controllerConfigurationFilePaths = new[]
        {
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "FSX", "Controls", ControllerConfigurationFile),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "FSX-SE", "Controls", ControllerConfigurationFile)
        };

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FlightSimulatorX"/> class.
        /// </summary>
        /// <param name="hidMapperFactory">The HID mapper factory.</param>
        /// <param name="tobiiTracker">The Tobii tracker.</param>
        /// <param name="settingsSerializer">The settings serializer.</param>
        /// <param name="processEventSource">The process event source.</param>
        /// <param name="settingsPersistence">The settings persistence.</param>
        /// <param name="usageStatisticsRecorder">The usage statistics recorder.</param>
        /// <param name="installedApplicationsRepository">The installed applications repository.</param>
        /// <param name="driverInstallationDetector">The driver installation detector.</param>
        public FlightSimulatorX(Func<InfiniteScreenHidSettings, VJoyHidFeature> hidMapperFactory, TobiiTracker tobiiTracker, ILegacySettingsSerializer settingsSerializer, IProcessEventSource processEventSource, ISettingsPersistence settingsPersistence, IUsageStatisticsRecorder usageStatisticsRecorder, IInstalledApplicationsRepository installedApplicationsRepository, IVJoyDriverInstallationDetector driverInstallationDetector)
            : base(processEventSource, settingsSerializer, settingsPersistence, usageStatisticsRecorder, installedApplicationsRepository, driverInstallationDetector, "Flight Simulator X")
        {
            SensitivityGradient defaultGazeViewSensitivityGradient = new SensitivityGradient(0.15, 2, 0.8, 0, 1);
            // Yaw defaults to ±0.5, twice the ±0.25 pitch span, and the same two ranges bound the
            // clamping below.
            DoubleValueRange defaultGazeViewHorizontalRange = new DoubleValueRange(-0.5, 0.5);
            DoubleValueRange defaultGazeViewVerticalRange = new DoubleValueRange(-0.25, 0.25);
            const double defaultGazeTrackingSmoothingFactor = 0.4;

            SensitivityGradient defaultHeadViewSensitivityGradient = new SensitivityGradient(0.75, 1.25, 0.5, 0.02, 1);
            const double defaultHeadTrackingSmoothingFactor = 1;

            InfiniteScreenHidSettings defaultInfiniteScreenSettings = new InfiniteScreenHidSettings(defaultGazeViewSensitivityGradient, defaultGazeTrackingSmoothingFactor, defaultGazeViewHorizontalRange, defaultGazeViewVerticalRange, defaultGazeViewHorizontalRange, defaultGazeViewVerticalRange, defaultHeadViewSensitivityGradient, defaultHeadTrackingSmoothingFactor);

            // Unlike the Arma-engine games, the default gaze mode also depends on head-pose
            // support: GazeHeadCombined with it, GazeOnly without it.
            defaultInfiniteScreenSettings.GazeViewMode = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? GazeViewMode.GazeHeadCombined : GazeViewMode.GazeOnly;
            defaultInfiniteScreenSettings.HeadViewMode = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? HeadViewMode.Absolute : HeadViewMode.None;
            // Only the settings are passed to the factory here, with no FreeTrack instance. The
            // result must be an InfiniteScreenHidFeature, or the cast throws.
            InfiniteScreenFeature = (InfiniteScreenHidFeature) hidMapperFactory.Invoke(settingsSerializer.DeserializeSettings(GetType().Name, InfiniteScreenHidSettings.SerializationName, defaultInfiniteScreenSettings));
            InfiniteScreenFeature.Settings.SupportedGazeViewModes = new[] { GazeViewMode.GazeHeadCombined, GazeViewMode.GazeOnly };

            // All three head view modes are offered whether or not the tracker supports head pose;
            // only the default mode checks that support.
            InfiniteScreenFeature.Settings.SupportedHeadViewModes = new[] { HeadViewMode.None, HeadViewMode.Absolute, HeadViewMode.AbsoluteMirrored };
            InfiniteScreenFeature.Settings.GazeViewSensitivityGradient.DefaultSensitivityGradient = defaultGazeViewSensitivityGradient;
            InfiniteScreenFeature.Settings.DefaultGazeTrackingSmoothingFactor = defaultGazeTrackingSmoothingFactor;

            // Persisted bounds are passed through Clamp of the default ranges. For example, a
            // stored yaw minimum of -0.7 is checked against the -0.5..0.5 default.
            InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum = defaultGazeViewHorizontalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum = defaultGazeViewHorizontalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum = defaultGazeViewVerticalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum = defaultGazeViewVerticalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum);

            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum = defaultGazeViewHorizontalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum = defaultGazeViewHorizontalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum = defaultGazeViewVerticalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum = defaultGazeViewVerticalRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum);

            InfiniteScreenFeature.Settings.HeadViewSensitivityGradient.DefaultSensitivityGradient = defaultHeadViewSensitivityGradient;
            InfiniteScreenFeature.Settings.DefaultHeadTrackingSmoothingFactor = defaultHeadTrackingSmoothingFactor;

            // This is called last, after InfiniteScreenFeature and its settings are fully set up.
            UpdatePrerequisitesStatus();
        }

        #endregion Constructors

        #region Properties Implementation of GameBase<InfiniteScreenHidSettings>

        public override Guid Guid => new Guid("27DD9D2A-3532-4E9F-8B0A-F223DFB8D08A");

        /// <summary>
        /// Only the Steam edition's uninstall display name is given for registry detection.
        /// </summary>
        protected override string WindowsRegistryUninstallDisplayName => "Microsoft Flight Simulator X: Steam Edition";

        public override IEnumerable<string> ProcessNames => new[] { "fsx" };

        #endregion Properties Implementation of GameBase<InfiniteScreenHidSettings>

        #region Properties Overrides of SupportedGameBase<InfiniteScreenHidSettings>

        /// <summary>
        /// True as soon as either candidate controller file exists; the check runs again on each
        /// read.
        /// </summary>
        public override bool IsConfigFileAvailable => _controllerConfigurationFilePaths.Any(File.Exists);

        public override Uri WebPage => new Uri("https://vendor.example/games/microsoft-flight-simulator-x/");

        #endregion Properties Overrides of SupportedGameBase<InfiniteScreenHidSettings>

        #region Methods Overrides of SupportedGameBase<InfiniteScreenHidSettings>

        /// <summary>
        /// Determines whether a given install location is valid.
        /// </summary>
        /// <param name="directory">A reference to the directory representing the install location.</param>
        /// <returns>
        /// <c>true</c> if the directory is valid; otherwise, <c>false</c>.
        /// </returns>
        protected override bool IsInstallLocationValid(ref DirectoryInfo directory)
        {
            // The base check runs first, and if it fails the executable is not looked for at all.
            if (!base.IsInstallLocationValid(ref directory))
            {
                return false;
            }

            return IsValidGameDirectory(directory);
        }

        /// <summary>
        /// ProcessNames has the single entry "fsx", so the directory must currently exist and
        /// contain fsx.exe.
        /// </summary>
        private bool IsValidGameDirectory(DirectoryInfo gameDirectory)
            => gameDirectory.ExistsNow() && File.Exists(Path.Combine(gameDirectory.FullName, ProcessNames.FirstOrDefault() + ".exe"));

        #endregion Methods Overrides of SupportedGameBase<InfiniteScreenHidSettings>

        #region Methods Overrides of SupportedApplicationBase<InfiniteScreenHidSettings>

        protected override void ModifyConfigurationFiles()
        {
            // Bindings are only written when the output HID is a vJoy device, because its
            // DeviceGuid is what identifies the map to edit; any other output leaves the files
            // untouched.
            if (!(InfiniteScreenFeature.OutputHid is VJoy vJoy))
            {
                return;
            }

            // Only files that exist are touched, and each one is processed by its own
            // ConfigureVJoyBindings call with the device GUID as a string.
            _controllerConfigurationFilePaths.Where(File.Exists).AsParallel().ForEach(controllerConfigurationFilePath => ConfigureVJoyBindings(controllerConfigurationFilePath, vJoy.DeviceGuid.ToString()));
        }

        private static void ConfigureVJoyBindings(string controllerConfigurationFilePath, string vJoyDeviceGuidString)
        {
            XDocument xDocument;
            // The file is read with DTD processing ignored and no resolver, so external entities
            // are not fetched.
            using (XmlReader xmlReader = XmlReader.Create(controllerConfigurationFilePath, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                xDocument = XDocument.Load(xmlReader);
            }

            // The query is lazy, so it is evaluated again by the Single call further down. It
            // matches every SimControls.Map whose Name contains the GUID, ignoring case. A missing
            // SimBase.Document root makes Element return null and throws.
            IEnumerable<XElement> vJoySimControlsMapElements =
                xDocument.Element("SimBase.Document")
                    .Elements("SimControls.Map")
                    .Where(simControlsElement =>
                    {
                        XElement nameElement = simControlsElement.Element("Name");
                        return nameElement.IsNotNull() && nameElement.Value.IsNotNullAndNotEmpty() && nameElement.Value.Contains(vJoyDeviceGuidString, StringComparison.OrdinalIgnoreCase);
                    });

            // ToList takes a snapshot of the children first, so removing them does not disturb the
            // enumeration. Every child except Name is removed, which clears any earlier bindings
            // for the device.
            foreach (XElement vJoySimControlsMapElementElement in
                vJoySimControlsMapElements.SelectMany(vJoySimControlsMapElement =>
                    vJoySimControlsMapElement.Elements()
                        .Where(vJoySimControlsMapElementElement => !vJoySimControlsMapElementElement.Name.LocalName.Equals("Name")))
                    .ToList())
            {
                vJoySimControlsMapElementElement.Remove();
            }

            // The Name elements are kept by the removal step, so this still finds maps. It
            // requires exactly one whose Name equals "vJoy Device{guid}" and throws on none or on
            // duplicates.
            XElement vJoyDeviceMapElement =
                vJoySimControlsMapElements.Single(vJoySimControlsMapElement => vJoySimControlsMapElement.Element("Name").Value.Equals("vJoy Device{" + vJoyDeviceGuidString + "}", StringComparison.OrdinalIgnoreCase));

            // Axis index 3 (RxAxis) is bound to AXIS_PAN_HEADING, and the next element binds index
            // 4 (RyAxis) to AXIS_PAN_PITCH.
            vJoyDeviceMapElement.Add(XElement.Parse(@"<Axis>
									<AxName>RxAxis</AxName>
									<Index>3</Index>
									<AxEvent>AXIS_PAN_HEADING</AxEvent>
									<AxScale>127</AxScale>
									<AxNull>0</AxNull>
								</Axis>"));
            vJoyDeviceMapElement.Add(XElement.Parse(@"<Axis>
									<AxName>RyAxis</AxName>
									<Index>4</Index>
									<AxEvent>AXIS_PAN_PITCH</AxEvent>
									<AxScale>127</AxScale>
									<AxNull>0</AxNull>
								</Axis>"));
            // The edited document overwrites the original file in place.
            xDocument.Save(controllerConfigurationFilePath);
        }
        #endregion Methods Overrides of SupportedGameBase<InfiniteScreenHidSettings>
    }
}
