/*
 * Shared base for games that keep player profiles as text files under the user's Documents folder.
 * ConfigFileDirectories gathers the main profile folder and each immediate subfolder of the
 * custom-profile folder. GetConfigFiles filters each folder by the file name ending a subclass
 * provides. IsConfigFileAvailable and ModifyConfigurationFiles both run over that combined list,
 * and ModifyConfigurationFiles calls EnableFreeTrack on the profile files found. Install detection
 * adds an executable check on top of the inherited one.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    using Tobii.Oem.Gaming.Common;
    using Tobii.Oem.Gaming.Common.Extensions;
    using Tobii.Oem.Gaming.Common.Statistics;
    using Tobii.Oem.Gaming.GameHub.Domain;
    using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
    using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
    using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
    using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;

    public abstract class ArmaEngineApplication : SupportedHidApplication
    {
        protected abstract string UserProfileDirectoryName { get; }
        protected abstract string UserProfileFileNameEnding { get; }
        protected ArmaEngineApplication(IProcessEventSource processEventSource, ILegacySettingsSerializer settingsSerializer, ISettingsPersistence settingsPersistence, IUsageStatisticsRecorder usageStatisticsRecorder, IInstalledApplicationsRepository installedApplicationsRepository, string title)
            : base(processEventSource, settingsSerializer, settingsPersistence, usageStatisticsRecorder, installedApplicationsRepository, title)
        {

        }

        /// <summary>
        /// True as soon as any directory yields one matching profile file. False when neither
        /// profile folder exists.
        /// </summary>
        public sealed override bool IsConfigFileAvailable => this.ConfigFileDirectories.SelectMany(GetConfigFiles).Any();

        protected virtual string CustomProfileDirectoryName => this.UserProfileDirectoryName + " " + "Other Profiles";
        /// <summary>
        /// With an ending of Arma3Profile, "Player.Arma3Profile" matches this pattern.
        /// "Player.vars.Arma3Profile" matches both patterns and is excluded in GetConfigFiles.
        /// Matching is case-sensitive, and the ending is inserted unescaped.
        /// </summary>
        protected string ConfigFileNameRegex => @"^.+\." + this.UserProfileFileNameEnding + @"$";
        protected string ConfigVarsFileNameRegex => @"^.+\.vars\." + this.UserProfileFileNameEnding + @"$";

        protected sealed override void ModifyConfigurationFiles()
        {
            // The files are handed to PLINQ, so EnableFreeTrack may run for several files at once
            // and must not share state between calls.
            this.ConfigFileDirectories.SelectMany(this.GetConfigFiles).AsParallel().ForEach(this.EnableFreeTrack);
        }

        protected override bool IsInstallLocationValid(ref System.IO.DirectoryInfo directory)
        {
            if (!base.IsInstallLocationValid(ref directory))
            {
                return false;
            }

            // At least one process name plus ".exe" must exist in the folder.
            var installDirectory = directory;
            // The ref parameter is copied to a local because C# lambdas cannot capture ref
            // parameters. One existing executable among the process names is enough.
            return this.ProcessNames.Any(processName => System.IO.File.Exists(System.IO.Path.Combine(installDirectory.FullName, processName + ".exe")));
        }

        private IEnumerable<DirectoryInfo> ConfigFileDirectories
        {
            get
            {
                var directories = new List<DirectoryInfo>();

                var politeDirectory = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), this.UserProfileDirectoryName));
                if (politeDirectory.Exists)
                {
                    directories.Add(politeDirectory);
                }

                // Only subfolders of the custom-profile folder are searched, one per custom
                // profile. Files lying directly in that folder are not.
                var impoliteDirectory = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), this.CustomProfileDirectoryName));
                if (impoliteDirectory.Exists)
                {
                    directories.AddRange(impoliteDirectory.GetDirectories());
                }

                return directories;
            }
        }

        private IEnumerable<FileInfo> GetConfigFiles(DirectoryInfo directory)
        {
            // A null or missing directory yields no files instead of throwing.
            if (directory.IsNotNull() && directory.Exists)
            {
                var filePattern = new Regex(this.ConfigFileNameRegex);
                var filePatternVars = new Regex(this.ConfigVarsFileNameRegex);

                return directory.GetFiles().Where(file => filePattern.IsMatch(file.Name) && !filePatternVars.IsMatch(file.Name));
            }

            return Enumerable.Empty<FileInfo>();
        }

        protected virtual void EnableFreeTrack(FileSystemInfo configFile)
        {
            var configContents = File.ReadAllText(configFile.FullName);
            // Every freeTrack=0; or freeTrack=1; occurrence is rewritten as freeTrack=1. When
            // there is none, the setting is appended with a trailing newline. Read and write
            // errors from File propagate to the caller.
            var regex = new Regex(@"freeTrack=[10];");
            if (regex.IsMatch(configContents))
            {
                configContents = regex.Replace(configContents, "freeTrack=1;");
            }
            else
            {
                configContents += "freeTrack=1;" + Environment.NewLine;
            }

            File.WriteAllText(configFile.FullName, configContents);
        }
    }
}
