/*
 * Base for the Arma-engine games. It finds profile files under the user's Documents folder, in the
 * game's own folder and in each subfolder of its "other profiles" folder. A file is picked if its
 * name ends in ".<ending>" and is not a ".vars." file. The same directory scan feeds both the
 * availability check and the edit, which turns FreeTrack on in each picked file. Installs are
 * valid only if the base check passes and a listed executable sits in the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Core.Registry;
using Tobii.GameHub.Domain.GameInstallDetection;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Domain.NextAdapters;
using Tobii.GameHub.Domain.SupportedHid;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Statistics;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.Gaming.Common.Net.Extensions;
using AbreVinci.Embryo.App;

namespace Tobii.GameHub.Games.SupportedApplications
{
    public abstract class ArmaEngineApplication : SupportedHidApplication
    {
        protected ArmaEngineApplication(IProcessEventSource processEventSource,
            IInstalledApplicationsRepository installedApplicationsRepository,
            IStatisticsRecorder statisticsRecorder,
            ILogger logger,
            string title,
            int id,
            ITrackerStatusAdapter trackerStatusAdapter,
            IApplicationActivationTracker applicationActivationTracker,
            IApplicationUninstallRegistry uninstallRegistry,
            IStateSubject<State> stateSubject,
            IMessageDispatcher<Message> messageDispatcher)
            : base(processEventSource, installedApplicationsRepository, statisticsRecorder, logger, title, id, trackerStatusAdapter, applicationActivationTracker, uninstallRegistry, stateSubject, messageDispatcher)
        {
        }

        /// <summary>
        /// True as soon as one profile file is found in any profile directory. The directories are
        /// scanned again on each read.
        /// </summary>
        public sealed override bool IsConfigFileAvailable => ConfigFileDirectories.SelectMany(GetConfigFiles).Any();

        /// <summary>
        /// For example, "ArmA 2" gives "ArmA 2 Other Profiles". Arma 3 overrides this name.
        /// </summary>
        protected virtual string CustomProfileDirectoryName => UserProfileDirectoryName + " Other Profiles";

        protected abstract string UserProfileDirectoryName { get; }

        /// <summary>
        /// The ending is placed into the pattern unescaped. For example, "ArmA2Profile" gives
        /// ^.+\.ArmA2Profile$, so "Player.ArmA2Profile" matches.
        /// </summary>
        protected string ConfigFileNameRegex => @"^.+\." + UserProfileFileNameEnding + "$";

        /// <summary>
        /// Used to exclude files such as "Player.vars.ArmA2Profile", which also match the main
        /// pattern.
        /// </summary>
        protected string ConfigVarsFileNameRegex => @"^.+\.vars\." + UserProfileFileNameEnding + "$";

        protected abstract string UserProfileFileNameEnding { get; }

        protected sealed override void ModifyConfigurationFiles()
        {
            // Each picked file is handled by a separate EnableFreeTrack call through a parallel
            // query, so no order among files can be relied on.
            ConfigFileDirectories.SelectMany(GetConfigFiles).AsParallel().ForEach(EnableFreeTrack);
        }

        protected override bool IsInstallLocationValid(ref DirectoryInfo directory)
        {
            // The base class's own check runs first, and its result may have changed directory
            // through ref.
            if (!base.IsInstallLocationValid(ref directory))
            {
                return false;
            }

            // The folder is valid if it holds any of the process names plus ".exe".
            var installDirectory = directory;
            // A copy of the ref parameter is used because C# does not allow a lambda to capture a
            // ref parameter.
            return ProcessNames.Any(processName => File.Exists(Path.Combine(installDirectory.FullName, processName + ".exe")));
        }

        /// <summary>
        /// Built fresh on each read. It holds the default profile folder when it exists, plus every
        /// immediate subfolder of the custom folder. The custom folder itself is not included, and
        /// its deeper levels are not searched.
        /// </summary>
        private IEnumerable<DirectoryInfo> ConfigFileDirectories
        {
            get
            {
                List<DirectoryInfo> directories = new List<DirectoryInfo>();

                var defaultDirectory = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), UserProfileDirectoryName));
                if (defaultDirectory.Exists)
                {
                    directories.Add(defaultDirectory);
                }

                var customDirectory = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), CustomProfileDirectoryName));
                if (customDirectory.Exists)
                {
                    // Each direct subfolder counts as one profile directory. For example, "Other
                    // Profiles\Alice" is added, but files placed directly in "Other Profiles" are
                    // never read.
                    directories.AddRange(customDirectory.GetDirectories());
                }

                return directories;
            }
        }

        private IEnumerable<FileInfo> GetConfigFiles(DirectoryInfo directory)
        {
            if (directory.IsNotNull() && directory.Exists)
            {
                var filePattern = new Regex(ConfigFileNameRegex);
                var filePatternVars = new Regex(ConfigVarsFileNameRegex);
                // GetFiles lists only the top level of the directory, and names are checked
                // without the path. "Alice.ArmA2Profile" is kept, while "Alice.vars.ArmA2Profile"
                // is dropped because it matches both patterns.
                return directory.GetFiles().Where(file => filePattern.IsMatch(file.Name) && !filePatternVars.IsMatch(file.Name));
            }
            else
            {
                return Enumerable.Empty<FileInfo>();
            }
        }

        /// <summary>
        /// This is the default FreeTrack edit, which Arma 3 overrides. It reads the whole file,
        /// changes the text and writes it all back.
        /// </summary>
        protected virtual void EnableFreeTrack(FileSystemInfo configFile)
        {
            var configFileContent = File.ReadAllText(configFile.FullName);

            var regex = new Regex("freeTrack=[10];");
            if (regex.IsMatch(configFileContent))
            {
                // Every "freeTrack=0;" or "freeTrack=1;" becomes "freeTrack=1;", so running this
                // again on an already enabled file leaves it unchanged.
                configFileContent = regex.Replace(configFileContent, "freeTrack=1;");
            }
            else
            {
                // When no setting is present, one is appended on its own line at the end of the
                // file.
                configFileContent += "freeTrack=1;" + Environment.NewLine;
            }

            File.WriteAllText(configFile.FullName, configFileContent);
        }
    }
}
