/*
 * Adds support for IL-2 Sturmovik: Battle of Stalingrad, driving head pitch and yaw through a vJoy
 * virtual joystick by editing the game's input files. The constructor builds gaze and head
 * defaults, loads saved settings and clamps stored view ranges and limits.
 * ModifyConfigurationFiles points AddSettingsForProfile at data\input under the install folder.
 * That method copies template current.map and current.actions from beside the assembly when either
 * is missing. Both files then go through ProcessConfigFile, which moves old bindings off the
 * vJoy's joystick prefix, drops earlier head pitch and yaw lines and inserts new ones bound to the
 * vJoy. IsInstallLocationValid accepts the game root or a folder one or two levels below it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Extensions;
using Tobii.Oem.Gaming.GameHub.Domain;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Enums;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;
using Tobii.Oem.Gaming.Common.Statistics;
using Tobii.Oem.Gaming.VJoyAdapter;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications
{
    public class IL2SturmovikBattleOfStalingrad : SupportedVJoyHidApplication
    {
        public IL2SturmovikBattleOfStalingrad(
            Func<InfiniteScreenHidSettings, VJoyHidFeature> hidMapperFactory,
            TobiiTracker tobiiTracker,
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
                "IL-2 Sturmovik: Battle of Stalingrad")
        {
            // Fresh settings get ±0.125 for both view ranges and limits, while the clamping below
            // lets stored limits reach ±0.5.
            var defaultSensitivityGradient = new SensitivityGradient(0.15, 2, 0.8, 0, 1);
            var defaultGazeViewYawRange = new DoubleValueRange(-0.125, 0.125);
            var defaultGazeViewPitchRange = new DoubleValueRange(-0.125, 0.125);

            // Used only when clamping the stored gaze view range limits below.
            var defaultHeadViewYawRangeLimits = new DoubleValueRange(-0.5, 0.5);
            var defaultHeadViewPitchRangeLimits = new DoubleValueRange(-0.5, 0.5);

            var defaultGazeTrackingSmoothingFactor = 0.4;
            var defaultHeadSensitivityGradient = new SensitivityGradient(0.75, 1.25, 0.5, 0.02, 1);
            var defaultHeadTrackingSmoothingFactor = 1;
            // The same ±0.125 ranges go in as both view ranges and limits; the initializer picks
            // modes from head pose support.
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

            // Settings saved under this type's name are deserialized with hidSettings as the
            // default value, then handed to the vJoy feature factory.
            InfiniteScreenFeature = hidMapperFactory(
                    settingsSerializer.DeserializeSettings <InfiniteScreenHidSettings>(GetType().Name, InfiniteScreenHidSettings.SerializationName, hidSettings));

            InfiniteScreenFeature.Settings.SupportedGazeViewModes = new[] { GazeViewMode.WithHead, GazeViewMode.WithoutHead };
            // With no head pose support, the head view mode list is empty.
            InfiniteScreenFeature.Settings.SupportedHeadViewModes = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? new[] { HeadViewMode.Disabled, HeadViewMode.WithHead, HeadViewMode.WithoutHead } : Enumerable.Empty<HeadViewMode>();


            //Setting default values
            InfiniteScreenFeature.Settings.GazeViewSensitivityGradient.DefaultSensitivityGradient = defaultSensitivityGradient;
            InfiniteScreenFeature.Settings.DefaultGazeTrackingSmoothingFactor = defaultGazeTrackingSmoothingFactor;

            //Clamping ranges, in case of old settings.
            InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum = defaultGazeViewYawRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum);
            // Example: a stored yaw maximum of 0.3 becomes 0.125, while a stored pitch minimum of
            // -0.1 is kept.
            InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum = defaultGazeViewYawRange.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum = defaultGazeViewPitchRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum = defaultGazeViewPitchRange.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum);

            // Example: a stored yaw limit minimum of -0.8 becomes -0.5, while -0.3 is kept, though
            // fresh settings start that limit at -0.125.
            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum = defaultHeadViewYawRangeLimits.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum = defaultHeadViewYawRangeLimits.Clamp(InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Maximum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum = defaultHeadViewPitchRangeLimits.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Minimum);
            InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum = defaultHeadViewPitchRangeLimits.Clamp(InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Maximum);

            //Head view settings compatibility.
            InfiniteScreenFeature.Settings.HeadViewSensitivityGradient.DefaultSensitivityGradient = defaultHeadSensitivityGradient;
            InfiniteScreenFeature.Settings.DefaultHeadTrackingSmoothingFactor = defaultHeadTrackingSmoothingFactor;

            // Runs last, once InfiniteScreenFeature and its settings exist.
            UpdatePrerequisitesStatus();
        }

        public override Guid Guid
        {
            get { return new Guid("53804054-3B07-4539-BFD9-56355A2797B7"); }
        }

        protected override string WindowsRegistryUninstallDisplayName
        {
            get { return "IL-2 Sturmovik: Battle of Stalingrad"; }
        }

        public override IEnumerable<string> ProcessNames
        {
            get { return new[] { "Il-2" }; }
        }

        public override bool IsConfigFileAvailable
        {
            get
            {
                // Reported true without checking the disk; missing input files are later copied
                // from templates in AddSettingsForProfile.
                return true;
            }
        }

        public override Uri WebPage
        {
            get { return new Uri("https://tobiigaming.com/games/"); }
        }

        /// <summary>
        /// The base check runs first; the ref parameter may be rewritten to the game root, so
        /// callers must use its value on return.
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
            if (directory.Parent.ExistsNow() && IsValidGameDirectory(directory.Parent))
            {
                // One level up covers picking bin or data. The ref parameter is rewritten so the
                // caller stores the game root and not the subfolder.
                directory = directory.Parent;
                return true;
            }

            // Two levels up covers picking bin\game.
            if (directory.Parent.ExistsNow() && IsValidGameDirectory(directory.Parent.Parent))
            {
                directory = directory.Parent.Parent;
                return true;
            }

            return false;
        }

        private bool IsValidGameDirectory(DirectoryInfo gameDirectory)
        {
            // The game root is the folder holding bin\game\Il-2.exe, built from the first process
            // name plus .exe.
            return gameDirectory.ExistsNow() && File.Exists(Path.Combine(gameDirectory.FullName, @"bin\game", ProcessNames.FirstOrDefault() + ".exe"));
        }

        protected override void ModifyConfigurationFiles()
        {
            // InstallDirectoryPath comes from the base class; the early return leaves both input
            // files untouched.
            var installationFoldername = InstallDirectoryPath;
            if (!Directory.Exists(installationFoldername))
            {
                //This should not happen, we checked this when selecting the installation folder. However should this happen, we will just skip it.
                return;
            }

            // The game's input files live in data\input under the install folder.
            AddSettingsForProfile(new DirectoryInfo(Path.Combine(installationFoldername, "data", "input")));
        }

        private void AddSettingsForProfile(DirectoryInfo configDirectory)
        {
            //Should never happen, but if it happens no harm done,
            //If the trackerprofile command is invoked the HID will be configured.
            var vjoyHid = InfiniteScreenFeature.OutputHid as VJoy;
            if (vjoyHid.IsNotNull())
            {
                // Index of the vJoy among DirectInput joysticks; it forms the joyN_ prefix the
                // game uses in its input files.
                var vjoyArrayDevice = vjoyHid.FindDirectInputJoystickIndex();
                // Examples: index 2 gives section 0, and index 0 gives section 1, so for any index
                // of 0 or more the two prefixes differ.
                var vjoysectionNumber = vjoyArrayDevice > 0 ? 0 : vjoyArrayDevice + 1;//I just need a JoyNumber that is not equal
                var vjoyDevice = "joy" + vjoyArrayDevice + "_";
                var vjoySection = "joy" + vjoysectionNumber + "_";
                var currentConfigPath = Path.Combine(configDirectory.FullName, "current.map");
                var currentActionsConfigPath = Path.Combine(configDirectory.FullName, "current.actions");
                // If either file is missing, both templates are copied with overwrite on, so an
                // existing current.map is replaced too when only current.actions is absent.
                if (!File.Exists(currentConfigPath) || !File.Exists(currentActionsConfigPath))
                {
                    var currentFolderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    File.Copy(Path.Combine(currentFolderPath, "SupportedApplications", "IL2SturmovikBattleOfStalingrad", "current.map"), currentConfigPath, true);
                    File.Copy(Path.Combine(currentFolderPath, "SupportedApplications", "IL2SturmovikBattleOfStalingrad", "current.actions"), currentActionsConfigPath, true);
                }

                // Both files get the same prefix pair: joystickPrefix is the vJoy's, and
                // joystickReplaceIndex is where older bindings on that prefix are moved.
                WriteConfig(currentConfigPath, vjoyDevice, vjoySection);
                WriteConfigActions(currentActionsConfigPath, vjoyDevice, vjoySection);
            }
        }

        /// <summary>
        /// Per the header line, current.actions rows hold action, command and invert columns; pitch
        /// is written with invert 1 and yaw with 0, on the vJoy's axis_s and axis_w, directly after
        /// that header.
        /// </summary>
        private static void WriteConfigActions(string currentConfigPath, string joystickPrefix, string joystickReplaceIndex)
        {
            var pitchCode = "bc_head_pitch,                                    " + joystickPrefix + "axis_s,                                      1|";
            var yawCode = "bc_head_yaw,                                      " + joystickPrefix + "axis_w,                                      0|";
            var skipCodes = new List<string>
            {
                "bc_head_pitch,", "bc_head_yaw"
            };
            const string firstLineStartsWith = "&actions=action,command,invert|";

            ProcessConfigFile(currentConfigPath, joystickPrefix, joystickReplaceIndex, pitchCode, yawCode, firstLineStartsWith, skipCodes);
        }

        /// <summary>
        /// current.map uses action(...) lines; the new pitch and yaw lines go after the first line
        /// starting with action(, and earlier bc_head_pitch_n and bc_head_yaw_p lines are dropped.
        /// </summary>
        private static void WriteConfig(string currentConfigPath, string joystickPrefix, string joystickReplaceIndex)
        {
            var pitchCode = @"action(""bc_head_pitch_n"",""State"",""" + joystickPrefix + @"axis_s"");";
            var yawCode = @"action(""bc_head_yaw_p"",""State"",""" + joystickPrefix + @"axis_w"");";
            var skipCodes = new List<string>
            {
                @"action(""bc_head_pitch_n""", @"action(""bc_head_yaw_p"""
            };
            const string firstLineStartsWith = @"action(";

            ProcessConfigFile(currentConfigPath, joystickPrefix, joystickReplaceIndex, pitchCode, yawCode, firstLineStartsWith, skipCodes);
        }

        /// <summary>
        /// Rewrites a config file with one read and one write. The first loop finds the anchor
        /// line, renames joystickPrefix to joystickReplaceIndex in every line and marks each line
        /// holding any skip code; marking tests the line as read, before renaming. The pitch and
        /// yaw lines are added after the renaming, so they alone keep the vJoy prefix.
        /// </summary>
        private static void ProcessConfigFile(string currentConfigPath, string joystickPrefix, string joystickReplaceIndex, string pitchCode, string yawCode,
            string firstLineStartsWith, IEnumerable<string> skipCodes)
        {
            var lines = File.ReadAllLines(currentConfigPath);

            // Stays -1 when no line starts with the anchor text; then the first copy loop adds
            // nothing and the new lines lead the file.
            var firstLineIndex = -1;
            var skipLines = new HashSet<int>();

            for (var i = 0; i < lines.Length; i++)
            {
                var line = lines[i];
                // Case-insensitive, and only the first matching line becomes the anchor.
                if (line.StartsWith(firstLineStartsWith, StringComparison.OrdinalIgnoreCase) && firstLineIndex < 0)
                {
                    firstLineIndex = i;
                }

                if (line.Contains(joystickPrefix))
                {
                    lines[i] = lines[i].Replace(joystickPrefix, joystickReplaceIndex);
                }

                foreach (var skipCode in skipCodes)
                {
                    if (line.Contains(skipCode))
                    {
                        skipLines.Add(i);
                    }
                }
            }

            // Example: for lines &actions=action,command,invert|, then bc_head_yaw, joy0_axis_x,
            // 0|, then fire, joy2_b1, 0| with prefix joy2_ and replacement joy0_, the header is
            // kept, the old yaw row is dropped, the new pitch and yaw rows follow the header, and
            // the last row becomes fire, joy0_b1, 0|.
            var cleanedLines = new List<string>();
            for (var index = 0; index <= firstLineIndex; index++)
            {
                // A skipped anchor line is left out, but the new lines still go where it stood.
                if (!skipLines.Contains(index))
                {
                    cleanedLines.Add(lines[index]);
                }
            }
            cleanedLines.Add(pitchCode);
            cleanedLines.Add(yawCode);
            for (var index = firstLineIndex + 1; index < lines.Length; index++)
            {
                if (!skipLines.Contains(index))
                {
                    cleanedLines.Add(lines[index]);
                }
            }

            // Lines are joined with the platform newline and no trailing newline, replacing the
            // file's whole contents.
            var output = string.Join(Environment.NewLine, cleanedLines);
            File.WriteAllText(currentConfigPath, output);
        }

    }
}
