/*
 * Adds Euro Truck Simulator 2 support that drives the game's look axes through a vJoy virtual
 * joystick by editing the game's own controls files. The constructor builds gaze-only defaults,
 * loads saved settings and pins the view modes to gaze without head. GetConfigFilePaths finds each
 * controls.sii one level under the profiles folder in the user's Documents.
 * ModifyConfigurationFiles hands each of those files to AddSettingsForProfile, which finds or
 * claims a joystick slot for the vJoy, clears steering, throttle and brake bindings on it, binds
 * the look axes to its rx and ry axes and sets three constants, all by regex.
 * IsInstallLocationValid accepts the game folder or a folder one or two levels below it and
 * rewrites the chosen path to the game root.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Extensions;
using Tobii.Oem.Gaming.GameHub.Domain;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Enums;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Exceptions;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;
using Tobii.Oem.Gaming.Common.Statistics;
using Tobii.Oem.Gaming.VJoyAdapter;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications
{
    public class EuroTruckSimulator2 : SupportedVJoyHidApplication
    {
        /// <summary>
        /// Matched case-insensitively against the name of each file directly inside every profile
        /// folder.
        /// </summary>
        private const string ConfigFileName = "controls.sii";
        private Guid _guid = new Guid("C0F4805A-B719-4D6B-9FCE-57B9424100EE");

        /// <summary>
        /// Slot names as they appear in controls.sii; a slot index found or claimed below indexes
        /// this array again, e.g. index 1 yields joy2.
        /// </summary>
        private static readonly string[] JoystickNames = { "joy", "joy2", "joy3", "joy4", "joy5", "joy6" };

        public EuroTruckSimulator2(
            Func<InfiniteScreenHidSettings, VJoyHidFeature> hidMapperFactory,
            ILegacySettingsSerializer settingsSerializer,
            IProcessEventSource processEventSource,
            ISettingsPersistence settingsPersistence,
            IUsageStatisticsRecorder usageStatisticsRecorder,
            IInstalledApplicationsRepository installedApplicationsRepository,
            IVJoyDriverInstallationDetector driverInstallationDetector)
            : base(
                processEventSource,
                settingsSerializer,
                settingsPersistence,
                usageStatisticsRecorder,
                installedApplicationsRepository,
                driverInstallationDetector,
                "Euro Truck Simulator 2")
        {

            // Gaze-only defaults; this game gets no head tracking values.
            var defaultSensitivityGradient = new SensitivityGradient(0.2, 2.25, 0.85, 0, 1);
            var defaultSmoothingFactorGradient = 0.4;
            var hidSettings = new InfiniteScreenHidSettings(
                defaultSensitivityGradient,
                defaultSmoothingFactorGradient);

            // Settings saved under this type's name are loaded with hidSettings as the default
            // value.
            InfiniteScreenFeature = hidMapperFactory(
                    settingsSerializer.DeserializeSettings<InfiniteScreenHidSettings>(GetType().Name, InfiniteScreenHidSettings.SerializationName, hidSettings));

            //Setting default values
            InfiniteScreenFeature.Settings.GazeViewSensitivityGradient.DefaultSensitivityGradient = defaultSensitivityGradient;
            InfiniteScreenFeature.Settings.DefaultGazeTrackingSmoothingFactor = defaultSmoothingFactorGradient;
            // The supported lists and current modes are overwritten after loading, so even a saved
            // file with a head mode ends up as gaze without head and head view disabled.
            InfiniteScreenFeature.Settings.SupportedGazeViewModes = new[] { GazeViewMode.WithoutHead };
            InfiniteScreenFeature.Settings.SupportedHeadViewModes = new[] { HeadViewMode.Disabled };
            InfiniteScreenFeature.Settings.GazeViewMode = GazeViewMode.WithoutHead;
            InfiniteScreenFeature.Settings.HeadViewMode = HeadViewMode.Disabled;
            InfiniteScreenFeature.Settings.SupportedApplication = _guid;

            // Runs last, once InfiniteScreenFeature and its settings are in place.
            UpdatePrerequisitesStatus();
        }

        public override Guid Guid
        {
            get { return _guid; }
        }

        protected override string WindowsRegistryUninstallDisplayName
        {
            get { return "Euro Truck Simulator 2"; }
        }

        public override IEnumerable<string> ProcessNames
        {
            get { return new[] { "eurotrucks2" }; }
        }

        /// <summary>
        /// GetConfigFilePaths is deferred, so Any stops scanning profile folders at the first
        /// controls.sii; it is false when the profiles folder does not exist.
        /// </summary>
        public override bool IsConfigFileAvailable
        {
            get { return GetConfigFilePaths().Any(); }
        }

        public override Uri WebPage
        {
            get { return new Uri("https://tobiigaming.com/games/euro-truck-simulator-2/"); }
        }

        protected override void ModifyConfigurationFiles()
        {
            // Each path from the profile scan goes to AddSettingsForProfile, which reads, edits
            // and rewrites that one file.
            GetConfigFilePaths().AsParallel().ForEach(AddSettingsForProfile);
        }
        /// <summary>
        /// The base check must pass first. When a subfolder was picked, the ref parameter is
        /// rewritten to the game root, so callers must use the value it holds on return.
        /// </summary>
        protected override bool IsInstallLocationValid(ref DirectoryInfo directory)
        {
            if (!base.IsInstallLocationValid(ref directory))
            {
                return false;
            }

            if (IsValidGameDirectory(directory))
            {
                return true;
            }

            //Check for the parent (most likely selected the subfolder 'bin' or 'data')
            if (IsValidGameDirectory(directory.Parent))
            {
                directory = directory.Parent;
                return true;
            }

            // Two levels up covers a pick such as bin\win_x64; the parent must exist before its
            // own parent is tested, and directory changes only on success.
            if (directory.Parent.ExistsNow())
            {
                var isValidInParent = IsValidGameDirectory(directory.Parent.Parent);

                if (isValidInParent)
                {
                    directory = directory.Parent.Parent;
                }
                return isValidInParent;
            }
            return false;
        }

        /// <summary>
        /// A folder is the game root when eurotrucks2.exe (the first process name) sits in
        /// bin\win_x64 or bin\win_x86 under it; a folder that does not exist is rejected before any
        /// path is built.
        /// </summary>
        private bool IsValidGameDirectory(DirectoryInfo gameDirectory)
        {
            if (!gameDirectory.ExistsNow())
            {
                return false;
            }

            var candidate1 = Path.Combine(gameDirectory.FullName, @"bin\win_x64", ProcessNames.FirstOrDefault() + ".exe");
            var candidate2 = Path.Combine(gameDirectory.FullName, @"bin\win_x86", ProcessNames.FirstOrDefault() + ".exe");
            return File.Exists(candidate1) || File.Exists(candidate2);
        }

        /// <summary>
        /// Returns null when the profiles folder under the user's Documents folder is missing,
        /// which GetConfigFilePaths turns into an empty sequence.
        /// </summary>
        private static string GetProfilesDirectoryPath()
        {
            var profilesPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Euro Truck Simulator 2\profiles");
            if (!Directory.Exists(profilesPath))
            {
                return null;
            }
            return profilesPath;
        }

        private static IEnumerable<string> GetConfigFilePaths()
        {
            var profilesDirectoryPath = GetProfilesDirectoryPath();
            if (profilesDirectoryPath.IsNotNull())
            {
                // Only direct files of each profile folder are checked, so a controls.sii nested
                // deeper is not found; the query is deferred and rereads the folders each time it
                // is enumerated.
                return Directory.GetDirectories(profilesDirectoryPath).SelectMany(profileDirectoryPath =>
                {
                    return Directory.GetFiles(profileDirectoryPath).Where(profileDirectoryFilePath =>
                    profileDirectoryFilePath.IsNotNull() && Path.GetFileName(profileDirectoryFilePath).Equals(ConfigFileName, StringComparison.OrdinalIgnoreCase));
                });
            }
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Works only when the output HID is a VJoy; otherwise the file is not touched.
        /// </summary>
        private void AddSettingsForProfile(string configPath)
        {
            //Should never happen, but if it happens no harm done,
            //If the trackerprofile command is invoked the HID will be configured.

            var vJoyMapper = InfiniteScreenFeature.OutputHid as VJoy;
            if (vJoyMapper.IsNotNull())
            {
                var configFileContents = File.ReadAllText(configPath);
                // Reusing a slot that already holds this vJoy's GUIDs keeps repeated runs from
                // claiming a second slot.
                var vjoyId = FindExistingVJoyDevice(configFileContents, vJoyMapper);

                if (vjoyId == -1)
                {
                    // On failure InsertVJoyDevice hands back null as the contents, which is never
                    // written because the check below throws first.
                    vjoyId = InsertVJoyDevice(configFileContents, vJoyMapper, out configFileContents);
                }

                if (vjoyId == -1)
                {
                    throw new CouldNotAlterConfigurationException("Euro truck simulator 2 Could not insert Vjoy configuration into configuration");
                }

                // Order matters: presets on the vJoy's x, y and z axes are cleared before the look
                // inputs are pointed at its rx and ry, and the file is written once after all
                // edits.
                configFileContents = UnsetPresetvalues(vjoyId, configFileContents);
                configFileContents = SetAxisValues(vjoyId, configFileContents);
                configFileContents = SetConstants(configFileContents);
                File.WriteAllText(configPath, configFileContents);
            }
        }

        private static string UnsetPresetvalues(int vjoyId, string config)
        {
            config = UnsetInputIfMatchingJoystick("j_steer", vjoyId, config);
            config = UnsetInputIfMatchingJoystick("j_throttle", vjoyId, config);
            config = UnsetInputIfMatchingJoystick("j_brake", vjoyId, config);
            return config;

        }

        /// <summary>
        /// Example: with vjoyId 1 the pattern matches input j_steer `joy2.x` and turns it into
        /// input j_steer ``; bindings to other slots or to rx and ry stay as they are.
        /// </summary>
        private static string UnsetInputIfMatchingJoystick(string inputName, int vjoyId, string config)
        {
            var joystickRegex = new Regex("input " + inputName + " `" + JoystickNames[vjoyId] + "\\.[xyz]`");
            if (joystickRegex.IsMatch(config))
            {
                config = joystickRegex.Replace(config, "input " + inputName + " ``");
            }
            return config;
        }

        private static string SetConstants(string config)
        {
            config = SetConstant(config, "c_jilookud", 1f);
            config = SetConstant(config, "c_lr_dz", 0f);
            config = SetConstant(config, "c_ud_dz", 0f);
            return config;
        }

        /// <summary>
        /// Checks slots in order and returns the first index whose device line holds this vJoy's
        /// device and product GUIDs in upper case, the form InsertVJoyDevice writes; the dot after
        /// di8 matches any character. Returns -1 when no slot matches.
        /// </summary>
        private static int FindExistingVJoyDevice(string config, VJoy vJoy)
        {
            for (var i = 0; i < JoystickNames.Length; i++)
            {
                var addRegex =  new Regex("device " + JoystickNames[i] + " `di8.'\\{" + vJoy.DeviceGuid.ToString().ToUpper(CultureInfo.InvariantCulture) + "\\}\\|\\{" +
                                vJoy.ProductGuid.ToString().ToUpper(CultureInfo.InvariantCulture) + "\\}'`");

                if (addRegex.Match(config).Success)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Claims the first empty slot, written as device joyN ``, by replacing it with the vJoy's
        /// di8 entry, and returns its index with the edited text in output. When no slot is empty,
        /// output is null and -1 is returned.
        /// </summary>
        private static int InsertVJoyDevice(string config, VJoy vJoy, out string output)
        {
            for (var i = 0; i < JoystickNames.Length; i++)
            {
                var addRegex = new Regex("device " + JoystickNames[i] + " ``");
                if (addRegex.Match(config).Success)
                {
                    output =  addRegex.Replace(config,
                        "device " + JoystickNames[i] + " `di8.'{" + vJoy.DeviceGuid.ToString().ToUpper(CultureInfo.InvariantCulture) + "}|{" +
                        vJoy.ProductGuid.ToString().ToUpper(CultureInfo.InvariantCulture) + "}'`");
                    return i;
                }
            }
            output = null;
            return -1;
        }

        /// <summary>
        /// Example: vjoyId 2 binds j_look_lr to joy3.rx and j_look_ud to joy3.ry.
        /// </summary>
        private static string SetAxisValues(int vjoyId, string config)
        {
            config = SetInput(config, "j_look_lr", JoystickNames[vjoyId] + ".rx");
            config = SetInput(config, "j_look_ud", JoystickNames[vjoyId] + ".ry");
            return config;
        }

        private static string SetInput(string config, string inputName, string deviceName)
        {
            // Only bindings of lower-case letters, digits and dots inside backticks are replaced,
            // the empty `` included; when the input line is absent the text comes back unchanged.
            var inputRegex = new Regex("input " + inputName + " `[a-z\\.0-9]*`");
            config = inputRegex.Replace(config, "input " + inputName + " `" + deviceName + "`");
            return config;
        }

        private static string SetConstant(string config, string constantName, float value)
        {
            // Example: constant c_lr_dz 0.25 becomes constant c_lr_dz 0; the value is appended in
            // the float's default string form, so 1f is written as 1.
            var constantRegex = new Regex("constant " + constantName + " [0-9\\.]*");
            config = constantRegex.Replace(config, "constant " + constantName + " " + value);
            return config;
        }
    }
}
