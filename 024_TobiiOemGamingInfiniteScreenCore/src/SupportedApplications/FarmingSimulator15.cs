/*
 * Registers Farming Simulator 15 as a vJoy-driven application. The constructor loads saved
 * settings over defaults that include four rectangular dead zones, then fixes the gaze and head
 * view modes and Y-axis inversion. Install validation looks for the game executable under an x64
 * or x86 subfolder. ModifyConfigurationFiles edits two XML files in the user's Documents\My
 * Games\FarmingSimulator2015 folder. It makes sure game.xml enables the joystick, creating the
 * file from an embedded resource if needed, and rebinds the vehicle look axes in inputBinding.xml
 * to the vJoy device. That device's position in the file is found by
 * GetVJoyDeviceIndexFromInputBindingConfigFile, which IsConfigFileAvailable also uses; both need
 * the feature's output HID to be a VJoy.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Tobii.Common.Logging;
    using Tobii.Oem.Gaming.Common;
    using Tobii.Oem.Gaming.Common.Extensions;
    using Tobii.Oem.Gaming.Common.Statistics;
    using Tobii.Oem.Gaming.GameHub.Domain;
    using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
    using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
    using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
    using Tobii.Oem.Gaming.InfiniteScreen.Core.Enums;
    using Tobii.Oem.Gaming.InfiniteScreen.Core.Exceptions;
    using Tobii.Oem.Gaming.InfiniteScreen.Core.Properties;
    using Tobii.Oem.Gaming.VJoyAdapter;
    using VJoy = Tobii.Oem.Gaming.InfiniteScreen.Core.Hids.VJoy;

    public class FarmingSimulator15
        : SupportedVJoyHidApplication
    {
        /// <summary>
        /// Relative to the user's Documents folder; combined with the two file names below to form
        /// both configuration paths.
        /// </summary>
        private static readonly string SettingsDirectoryUserDocumentsRelativePath = Path.Combine("My Games", "FarmingSimulator2015");
        private const string GameConfigFileName = "game.xml";
        private const string InputBindingsFileName = "inputBinding.xml";

        /// <summary>
        /// The same identifier is returned by Guid and stored on the settings as
        /// SupportedApplication.
        /// </summary>
        private Guid _guid = new Guid("CED45010-EAD6-4F5C-81AD-1BDC4F9CDE34");

        public FarmingSimulator15(
            Func<InfiniteScreenHidSettings, VJoyHidFeature> hidMapperFactory,
            ILegacySettingsSerializer settingsSerializer,
            ISettingsPersistence settingsPersistence,
            IProcessEventSource processEventSource,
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
                "Farming Simulator 15")
        {
            var gazeViewSensitivityGradient = new SensitivityGradient(0.35, 1.25, 0.95, 0, 1);

            // Create the default settings
            var defaultSettings = new InfiniteScreenHidSettings(gazeViewSensitivityGradient, 0.4, GenerateDeadzones());

            // Create the feature
            this.InfiniteScreenFeature = hidMapperFactory(settingsSerializer.DeserializeSettings(GetType().Name, InfiniteScreenHidSettings.SerializationName, defaultSettings));
            // Everything from here on is assigned after loading, so these values replace anything
            // that was saved for them.
            this.InfiniteScreenFeature.Settings.GazeViewSensitivityGradient.DefaultSensitivityGradient = gazeViewSensitivityGradient;
            this.InfiniteScreenFeature.Settings.DefaultGazeTrackingSmoothingFactor = 0.4;
            this.InfiniteScreenFeature.Settings.DefaultDeadZoneStopTime = 0.5;
            this.InfiniteScreenFeature.Settings.InvertYAxis = true;
            this.InfiniteScreenFeature.Settings.SupportedGazeViewModes = new[] { GazeViewMode.GazeAndHeadPoseYaw };
            this.InfiniteScreenFeature.Settings.SupportedHeadViewModes = new HeadViewMode[1];
            // Modes are forced after deserialization, so a saved gaze or head view mode does not
            // survive construction.
            this.InfiniteScreenFeature.Settings.GazeViewMode = GazeViewMode.GazeAndHeadPoseYaw;
            this.InfiniteScreenFeature.Settings.HeadViewMode = HeadViewMode.CameraAngleOffset;
            this.InfiniteScreenFeature.Settings.SupportedApplication = _guid;
            // Update pre-requisites status
            this.UpdatePrerequisitesStatus();
        }

        public override Guid Guid => _guid;

        protected override string WindowsRegistryUninstallDisplayName => "Farming Simulator 15";

        public override IEnumerable<string> ProcessNames => new[] { "FarmingSimulator2015Game" };

        /// <summary>
        /// True only when a vJoy device index was found in inputBinding.xml. A -1 result covers a
        /// non-VJoy output, a missing file, a missing devices list or no matching entry. A
        /// VJoyException raised during the lookup is logged at info level and also yields false.
        /// </summary>
        public override bool IsConfigFileAvailable
        {
            get
            {
                try
                {
                    var vjoyDeviceIndex = this.GetVJoyDeviceIndexFromInputBindingConfigFile();

                    return !(vjoyDeviceIndex == -1);
                }
                catch (VJoyException ex)
                {
                    this.LogInfo(ex.Message);
                }

                return false;
            }
        }

        public override Uri WebPage => new Uri("https://eyetracking-hub.example/games/farming-simulator-15/");

        /// <summary>
        /// Verifies that the specified install location is valid.
        /// 
        /// This method is used by the generic LoadInstallLocationFromRegistry.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <returns><c>true</c> if it is valid, <c>false</c> if not.</returns>
        protected override bool IsInstallLocationValid(ref DirectoryInfo directory)
        {
            // The base class's checks run first; only directories it accepts are examined for the
            // executable.
            if (!base.IsInstallLocationValid(ref directory))
            {
                return false;
            }


            if (IsValidGameDirectory(directory))
            {
                return true;
            }

            // Maybe the directory is a sub-directory of our directory?
            if (IsValidGameDirectory(directory.Parent))
            {
                directory = directory.Parent;
                return true;
            }

            return false;
        }

        private bool IsValidGameDirectory(DirectoryInfo gameDirectory)
        {
            // A directory that no longer exists is rejected before any file paths are built.
            if (!gameDirectory.ExistsNow())
            {
                return false;
            }

            // if either x64 or x86 exists then it really doesn't matter..
            const string x64 = "x64";
            const string x86 = "x86";

            // Builds <dir>\x64\FarmingSimulator2015Game.exe and
            // <dir>\x86\FarmingSimulator2015Game.exe from the single process name.
            var directory64 = Path.Combine(gameDirectory.FullName, x64, this.ProcessNames.FirstOrDefault() + ".exe");
            var directory86 = Path.Combine(gameDirectory.FullName, x86, this.ProcessNames.FirstOrDefault() + ".exe");

            return File.Exists(directory64) || File.Exists(directory86);
        }

        /// <summary>
        /// game.xml is handled first and is created if absent. The input binding step changes
        /// nothing unless inputBinding.xml already exists and a vJoy device index is found.
        /// </summary>
        protected override void ModifyConfigurationFiles()
        {
            ModifyGameConfigurationFile();
            this.ModifyInputBindingConfigFile();
        }

        /// <summary>
        /// SpecialFolder.Personal is the user's Documents folder, giving Documents\My
        /// Games\FarmingSimulator2015\game.xml.
        /// </summary>
        private static string GameConfigFilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), SettingsDirectoryUserDocumentsRelativePath, GameConfigFileName);

        private static string InputBindingConfigFilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), SettingsDirectoryUserDocumentsRelativePath, InputBindingsFileName);

        /// <summary>
        /// Does nothing unless the output HID is a VJoy, a device index of 0 or more is found and
        /// the file has an inputBinding root. The file is saved only in that last case.
        /// </summary>
        private void ModifyInputBindingConfigFile()
        {
            var vjoy = this.InfiniteScreenFeature.OutputHid as VJoy;
            if (vjoy.IsNotNull())
            {
                var deviceIndex = this.GetVJoyDeviceIndexFromInputBindingConfigFile();
                if (deviceIndex >= 0 && File.Exists(InputBindingConfigFilePath))
                {
                    var xml = XDocument.Load(InputBindingConfigFilePath);
                    var inputBinding = xml.Element("inputBinding");
                    if (inputBinding.IsNotNull())
                    {
                        // The index is compared as invariant-culture text, so device index 2
                        // matches device="2".
                        var axisElements = inputBinding.Elements("axis")
                            .Where(a => a.Attribute("device").Value.Equals(deviceIndex.ToString(CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase));


                        // Every existing axis binding on the vJoy device is cleared first, so only
                        // the two look axes set below remain bound to it.
                        foreach (var axis in axisElements)
                        {
                            axis.SetAttributeValue("device", string.Empty);
                            axis.SetAttributeValue("axis", string.Empty);
                        }


                        // The vertical look axis is reused if present, otherwise created under the
                        // VEHICLE category, and then bound to AXIS_8 on the vJoy device without
                        // inversion.
                        var axisUpElement = inputBinding.Elements("axis").FirstOrDefault(a => a.Attribute("name").Value.Equals("AXIS_LOOK_UPDOWN_VEHICLE", StringComparison.OrdinalIgnoreCase));

                        if (axisUpElement.IsNull())
                        {
                            axisUpElement = new XElement("axis",
                                new XAttribute("name", "AXIS_LOOK_UPDOWN_VEHICLE"),
                                new XAttribute("category", "VEHICLE"),
                                new XAttribute("visible", "true"));

                            inputBinding.Add(axisUpElement);
                        }
                        
                        axisUpElement.SetAttributeValue("axis", "AXIS_8");
                        axisUpElement.SetAttributeValue("device", deviceIndex.ToString(CultureInfo.InvariantCulture));
                        axisUpElement.SetAttributeValue("invert", "false");


                        // Same pattern for the horizontal look axis, which is bound to AXIS_7 on
                        // the same device.
                        var axisRightElement = inputBinding.Elements("axis")
                                                 .FirstOrDefault(
                                                     a =>
                                                     a.Attribute("name")
                                                      .Value.Equals("AXIS_LOOK_LEFTRIGHT_VEHICLE",
                                                                    StringComparison.OrdinalIgnoreCase));

                        if (axisRightElement.IsNull())
                        {
                            axisRightElement = new XElement("axis",
                                new XAttribute("name", "AXIS_LOOK_LEFTRIGHT_VEHICLE"),
                                new XAttribute("category", "VEHICLE"),
                                new XAttribute("visible", "true"));

                            inputBinding.Add(axisRightElement);
                        }

                        axisRightElement.SetAttributeValue("axis", "AXIS_7");
                        axisRightElement.SetAttributeValue("device", deviceIndex.ToString(CultureInfo.InvariantCulture));
                        axisRightElement.SetAttributeValue("invert", "false");
                        // One save after both axes are updated writes all changes to the file in
                        // one go.
                        xml.Save(InputBindingConfigFilePath);
                    }
                }
            }
        }

        /// <summary>
        /// Guarantees game/input/joystick exists with enable="true". A newly created joystick
        /// element also gets vibration off and a 0.14 deadzone, while an existing one keeps its
        /// other attributes. Nothing is saved if the root element is not "game".
        /// </summary>
        private static void ModifyGameConfigurationFile()
        {
            if (!File.Exists(GameConfigFilePath))
            {
                CreateGameConfigurationFile();
            }

            var xml = XDocument.Load(GameConfigFilePath);
            var game = xml.Element("game");
            if (game.IsNotNull())
            {
                var input = game.Element("input");
                if (input.IsNull())
                {
                    input = new XElement("input");
                    game.Add(input);
                }

                var joystick = input.Element("joystick");
                if (joystick.IsNull())
                {
                    joystick = new XElement("joystick", new XAttribute("vibration", "false"), new XAttribute("deadzone", "0.140000"));
                    input.Add(joystick);
                }

                joystick.SetAttributeValue("enable", "true");
                xml.Save(GameConfigFilePath);
            }
        }

        private static void CreateGameConfigurationFile()
        {
            // The embedded default is parsed before any directory is created, so a parse failure
            // leaves the disk untouched.
            var defaultGameConfig = XDocument.Parse(Resources.FarmingSimulator15DefaultGameConfig);

            var directory = Path.GetDirectoryName(GameConfigFilePath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            defaultGameConfig.Save(GameConfigFilePath);
        }

        /// <summary>
        /// Maps the vJoy joystick's DirectInput index to a position in the devices list of
        /// inputBinding.xml, or returns -1. Every device entry advances the position, but only
        /// entries named "vJoy Device" advance the joystick count. The count is compared before it
        /// is incremented. Example: with entries [A, vJoy Device, B, vJoy Device] and a DirectInput
        /// index of 1, the first vJoy entry (position 1) has count 0 and does not match. The second
        /// (position 3) has count 1 and matches, so 3 is returned.
        /// </summary>
        private int GetVJoyDeviceIndexFromInputBindingConfigFile()
        {
            var vjoyDeviceIndex = -1;

            var vjoyInfiniteScreenFeature = this.InfiniteScreenFeature.OutputHid as VJoy;
            if (vjoyInfiniteScreenFeature.IsNotNull())
            {
                // The DirectInput index is fetched before the file check, so a VJoyException from
                // this lookup reaches IsConfigFileAvailable even when the file is absent.
                var directInputJoystickIndex = vjoyInfiniteScreenFeature.FindDirectInputJoystickVJoyIndex();
                if (File.Exists(InputBindingConfigFilePath))
                {
                    var xml = XDocument.Load(InputBindingConfigFilePath);

                    var inputBinding = xml.Element("inputBinding");
                    if (inputBinding.IsNotNull())
                    {
                        var devices = inputBinding.Element("devices");
                        if (devices.IsNotNull())
                        {
                            var deviceList = devices.Elements("device");

                            var directInputDeviceIndexCounter = 0;
                            var directInputJoystickCounter = (uint)0; 
                            foreach (var device in deviceList)
                            {
                                if (device.Attribute("name").Value.Equals("vJoy Device", StringComparison.OrdinalIgnoreCase))
                                {
                                    if ((int) (directInputJoystickCounter++) == directInputJoystickIndex)
                                    {
                                        vjoyDeviceIndex = directInputDeviceIndexCounter;
                                        break;
                                    }
                                }

                                directInputDeviceIndexCounter++;
                            }
                        }
                    }
                }
            }

            return vjoyDeviceIndex;
        }

        /// <summary>
        /// Each zone gets 2560 and 1440 as its first two arguments, then width and height in
        /// pixels, then zero offsets with screen-proportional scaling. The alignments are centre,
        /// bottom-centre, right-centre and bottom-right.
        /// </summary>
        private static List<IDeadZone> GenerateDeadzones()
        {
            return new List<IDeadZone>
            {
                new RectangularDeadZone(2560, 1440, 602f, DeadZoneScaleType.Pixels, 374f, DeadZoneScaleType.Pixels, 0f, DeadZoneHorizontalAlignment.CenterAligned, DeadZoneScaleType.ScreenProportional, 0f, DeadZoneVerticalAlignment.CenterAligned, DeadZoneScaleType.ScreenProportional),
                new RectangularDeadZone(2560, 1440, 435f, DeadZoneScaleType.Pixels, 374f, DeadZoneScaleType.Pixels, 0, DeadZoneHorizontalAlignment.CenterAligned, DeadZoneScaleType.ScreenProportional, 0, DeadZoneVerticalAlignment.Bottom, DeadZoneScaleType.ScreenProportional),
                new RectangularDeadZone(2560, 1440, 487f, DeadZoneScaleType.Pixels, 160f, DeadZoneScaleType.Pixels, 0f, DeadZoneHorizontalAlignment.Right, DeadZoneScaleType.ScreenProportional, 0f, DeadZoneVerticalAlignment.CenterAligned, DeadZoneScaleType.ScreenProportional),
                new RectangularDeadZone(2560, 1440, 602, DeadZoneScaleType.Pixels, 267f, DeadZoneScaleType.Pixels, 0, DeadZoneHorizontalAlignment.Right, DeadZoneScaleType.ScreenProportional, 0, DeadZoneVerticalAlignment.Bottom, DeadZoneScaleType.ScreenProportional),
            };
        }
    }
}
