/*
 * Registers Elite Dangerous as a supported head-tracking application. It builds gaze and head view
 * defaults from the tracker's capabilities and loads any saved settings over them. It then bounds
 * the loaded gaze ranges and hands the result to a FreeTrack-based feature. Install detection
 * tries the registry first and then a LocalApplicationData folder. Both paths accept a folder only
 * if it has a Products subfolder holding a product folder with one of the game executables.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Autofac.Features.Indexed;
    using Hids;
    using Tobii.Oem.Gaming.Common;
    using Tobii.Oem.Gaming.Common.Extensions;
    using Tobii.Oem.Gaming.Common.Statistics;
    using Tobii.Oem.Gaming.GameHub.Domain;
    using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
    using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
    using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
    using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid.HidMappers;
    using Tobii.Oem.Gaming.InfiniteScreen.Core.Enums;
    using Tobii.Oem.Gaming.InfiniteScreen.ElevatedExecution;

    public class EliteDangerous : SupportedHidApplication
    {
        public EliteDangerous(
            Func<FreeTrack, InfiniteScreenHidSettings, FreeTrackHidFeature> hidMapperFactory,
            Func<double, FreeTrack> freeTrackFactory,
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
                "Elite Dangerous")
        {
            // These locals serve twice: as the initial default settings and, after loading, as the
            // values written back as the settings' defaults.
            var gazeViewSensitivityGradient = new SensitivityGradient(0.3, 2.5, 0.8, 0, 1);
            var gazeViewSmoothingFactor = 0.4;
            // Each range object fills two constructor slots below, so both yaw slots and both
            // pitch slots start at -0.25 to 0.25.
            var gazeViewOffsetYawRange = new DoubleValueRange(-0.25, 0.25);
            var gazeViewOffsetPitchRange = new DoubleValueRange(-0.25, 0.25);

            var headViewSensitivityGradient = new SensitivityGradient(0.75, 1.25, 0.5, 0.02, 1); ;
            var headViewSmoothingFactor = 1.0;

            // Create the default settings
            var defaultSettings = new InfiniteScreenHidSettings(
                gazeViewSensitivityGradient,
                gazeViewSmoothingFactor,
                gazeViewOffsetYawRange,
                gazeViewOffsetPitchRange,
                gazeViewOffsetYawRange, 
                gazeViewOffsetPitchRange,
                headViewSensitivityGradient,
                headViewSmoothingFactor
                );

            // These modes go into the defaults handed to DeserializeSettings, so saved settings
            // may replace them. A tracker with head pose support defaults to combined
            // gaze-and-head yaw and pitch; one without it defaults to gaze only.
            defaultSettings.GazeViewMode = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? GazeViewMode.GazeAndHeadPoseYawAndPitch : GazeViewMode.GazeOnlyYawAndPitch;
            defaultSettings.HeadViewMode = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? HeadViewMode.HeropilotYaw : HeadViewMode.CameraAngleOffset;
            // Settings are looked up under this class's type name, here "EliteDangerous", and fall
            // back to defaultSettings.
            var settings = settingsSerializer.DeserializeSettings(GetType().Name, InfiniteScreenHidSettings.SerializationName, defaultSettings);
                
            // Create the feature
            this.InfiniteScreenFeature = hidMapperFactory(freeTrackFactory(2 * Math.PI), settings);
            this.InfiniteScreenFeature.Settings.SupportedGazeViewModes = new[] { GazeViewMode.GazeAndHeadPoseYawAndPitch, GazeViewMode.GazeOnlyYawAndPitch };
            // Without head pose support no head view modes are offered, matching the
            // CameraAngleOffset default chosen above.
            this.InfiniteScreenFeature.Settings.SupportedHeadViewModes = tobiiTracker.DeviceInfo.IsHeadPoseSupported ? new[] { HeadViewMode.CameraAngleOffset, HeadViewMode.HeropilotYaw, HeadViewMode.HeropilotYawAndPitch } : Enumerable.Empty<HeadViewMode>();
            // Writing the default gradient and smoothing onto the loaded settings ties them to
            // this class's values, whatever was saved.
            this.InfiniteScreenFeature.Settings.GazeViewSensitivityGradient.DefaultSensitivityGradient = gazeViewSensitivityGradient;
            this.InfiniteScreenFeature.Settings.DefaultGazeTrackingSmoothingFactor = gazeViewSmoothingFactor;
            // The yaw limits of -0.3 to 0.3 are wider than the default range of -0.25 to 0.25;
            // pitch limits equal the default pitch range.
            this.InfiniteScreenFeature.Settings.GazeViewYawRangeLimits = new DoubleValueRange(-0.3, 0.3);
            this.InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits = new DoubleValueRange(-0.25, 0.25);
            // Loaded range endpoints are clamped into the limits, so a saved yaw minimum of -0.4
            // becomes -0.3, while the default -0.25 is kept.
            this.InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum = this.InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Clamp(this.InfiniteScreenFeature.Settings.GazeViewYawRange.Minimum);
            this.InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum = this.InfiniteScreenFeature.Settings.GazeViewYawRangeLimits.Clamp(this.InfiniteScreenFeature.Settings.GazeViewYawRange.Maximum);
            this.InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum = this.InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Clamp(this.InfiniteScreenFeature.Settings.GazeViewPitchRange.Minimum);
            this.InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum = this.InfiniteScreenFeature.Settings.GazeViewPitchRangeLimits.Clamp(this.InfiniteScreenFeature.Settings.GazeViewPitchRange.Maximum);
            this.InfiniteScreenFeature.Settings.HeadViewSensitivityGradient.DefaultSensitivityGradient = headViewSensitivityGradient;
            this.InfiniteScreenFeature.Settings.DefaultHeadTrackingSmoothingFactor = headViewSmoothingFactor;
        }

        public override Guid Guid => new Guid("F1BC2D88-6D82-4591-90FD-CCC791F5A184");

        protected override string WindowsRegistryUninstallDisplayName => "Elite Dangerous";

        /// <summary>
        /// Both names also serve as executable names ("EliteDangerous32.exe",
        /// "EliteDangerous64.exe") in IsValidProductInstallation.
        /// </summary>
        public override IEnumerable<string> ProcessNames => new[] { "EliteDangerous32", "EliteDangerous64" };

        public override Uri WebPage => new Uri("https://eyetracking-hub.example/games/elite-dangerous/");

        public sealed override bool IsConfigFileAvailable => true; // Elite Dangerous doesn't use a game configuration file

        /// <summary>
        /// Returns the registry location when one validates; otherwise it tries
        /// LocalApplicationData\Frontier_Developments. It returns null when neither holds a valid
        /// product installation.
        /// </summary>
        public sealed override DirectoryInfo DetectInstallLocation(Dictionary<string, IInstalledApplicationInformation> gamelookup = null)
        {
            // Registry based detection
            var installLocation = LoadInstallLocationFromRegistry();
            if (installLocation != null)
            {
                return installLocation;
            }

            // Fallback for when the registry gives nothing usable: the folder must still pass the
            // same Products check as a registry result.
            var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var documents = Path.Combine(localAppData, "Frontier_Developments");
            if (Directory.Exists(documents))
            {
                var directory = new DirectoryInfo(documents);
                if (IsValidGameDirectory(directory))
                {
                    return directory;
                }
            }

            return null; // Failed!
        }

        /// <summary>
        /// Verifies that the specified install location is valid.
        /// 
        /// This method is used by the generic LoadInstallLocationFromRegistry.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <returns><c>true</c> if it is valid, <c>false</c> if not.</returns>
        protected override bool IsInstallLocationValid(ref DirectoryInfo directory)
        {
            // The base class's checks run first; a directory they reject is never inspected here.
            if (!base.IsInstallLocationValid(ref directory))
            {
                return false;
            }


            if (IsValidGameDirectory(directory))
            {
                return true;
            }

            // Maybe the directory is a sub-directory of our directory?
            if (directory.Parent.ExistsNow() && directory.Parent.Parent.ExistsNow())
            {
                var valid = IsValidGameDirectory(directory.Parent.Parent);
                if (valid)
                {
                    directory = directory.Parent.Parent;
                }

                return valid;
            }

            return false;
        }

        private bool IsValidGameDirectory(DirectoryInfo gameDirectoryPath)
        {
            return GetValidProductDirectories(gameDirectoryPath).Any();
        }

        /// <summary>
        /// Yields the Products subfolders that contain a game executable. An empty sequence results
        /// when the folder or its Products subfolder is absent.
        /// </summary>
        private IEnumerable<string> GetValidProductDirectories(DirectoryInfo gameDirectoryPath)
        {
            if (gameDirectoryPath.ExistsNow())
            {
                var productsRootDirectory = Path.Combine(gameDirectoryPath.FullName, "Products");
                if (Directory.Exists(productsRootDirectory))
                {
                    // The filter is lazy, so IsValidGameDirectory's Any() stops checking files at
                    // the first matching product folder.
                    var productDirectories = Directory.GetDirectories(productsRootDirectory).Select(productDirectory => Path.Combine(productsRootDirectory, productDirectory));
                    return productDirectories.Where(IsValidProductInstallation);
                }
            }

            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// A product folder counts if either the 32-bit or the 64-bit executable named after
        /// ProcessNames exists directly inside it.
        /// </summary>
        private bool IsValidProductInstallation(string path)
        {
            var executables = this.ProcessNames.Select(processName => Path.Combine(path, processName + ".exe"));
            return executables.Any(File.Exists);
        }
    }
}
