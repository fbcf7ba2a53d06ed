/*
 * Validates the install location for a family of games, and copies a head tracker plugin DLL into
 * the game's bin folder whenever that location changes. The validity check accepts the chosen
 * folder or its parent if it holds bin\<first process name>.exe, and rewrites the ref argument
 * when the parent matched. OnInstallLocationChanged runs the base handler before the copy. The
 * copy skips work when the contents already match, keeps one backup of a differing file, and falls
 * back to an elevated helper when access is denied.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Tobii.Common.Logging;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Extensions;
using Tobii.Oem.Gaming.Common.Statistics;
using Tobii.Oem.Gaming.GameHub.Domain;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid.HidMappers;
using Tobii.Oem.Gaming.InfiniteScreen.Core;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Exceptions;
using ElevatedExecutionRunner = Tobii.Oem.Gaming.InfiniteScreen.ElevatedExecution.ElevatedExecutionRunner;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications
{
    public abstract class DcsWorldApplication : SupportedHidApplication
    {
        protected DcsWorldApplication(IProcessEventSource processEventSource, ILegacySettingsSerializer settingsSerializer, ISettingsPersistence settingsPersistence, IUsageStatisticsRecorder usageStatisticsRecorder, IInstalledApplicationsRepository installedApplicationsRepository, string title) : base(processEventSource, settingsSerializer, settingsPersistence, usageStatisticsRecorder, installedApplicationsRepository, title)
        {
        }

        public sealed override bool IsConfigFileAvailable { get { return true; } }

        /// <summary>
        /// The base check runs first, and if it fails nothing else is tried. Example: for a chosen
        /// folder X\sub where X\bin\&lt;process&gt;.exe exists, the first test fails and the parent
        /// test passes, so directory becomes X.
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

            if (IsValidGameDirectory(directory.Parent))
            {
                directory = directory.Parent;
                return true;
            }

            return false;
        }

        private bool IsValidGameDirectory(DirectoryInfo gameDirectory)
        {
            // The executable name is the first entry of ProcessNames plus ".exe", looked up inside
            // the bin subfolder.
            return gameDirectory.ExistsNow() && File.Exists(Path.Combine(gameDirectory.FullName, "bin", ProcessNames.FirstOrDefault() + ".exe"));
        }
        
        protected sealed override void OnInstallLocationChanged(string installLocation)
        {
            base.OnInstallLocationChanged(installLocation);

            CopyHeadTrackerPlugin(installLocation);
        }

        /// <summary>
        /// Returns the MD5 digest bytes; they are used only to compare the contents of two files.
        /// </summary>
        private static IEnumerable<byte> ComputeFileHash(string filePath)
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(filePath))
                {
                    return md5.ComputeHash(stream);
                }
            }
        }

        private void CopyHeadTrackerPlugin(string installLocation)
        {
            var sourcePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HeadTracker.dll");
            var gameBinDirectory = Path.Combine(installLocation, "bin");
            var destinationPath = Path.Combine(gameBinDirectory, "HeadTracker.dll");

            // Matching hashes mean the plugin is already in place, so the method returns before
            // touching any file.
            if (File.Exists(destinationPath) && ComputeFileHash(destinationPath).SequenceEqual(ComputeFileHash(sourcePath)))
            {
                return;
            }

            try
            {
                // The backup is made only when no .bak exists yet, so repeated updates keep the
                // first file moved aside rather than replacing it.
                if (File.Exists(destinationPath) && !File.Exists(destinationPath + ".bak"))
                {
                    File.Move(destinationPath, destinationPath + ".bak");
                }

                // Overwrite is true because the destination may still exist when a .bak was
                // already present and no move happened.
                File.Copy(sourcePath, destinationPath, true);
            }
            catch (UnauthorizedAccessException)
            {
                // Only UnauthorizedAccessException triggers this fallback; other exceptions reach
                // the caller. The elevated run happens on a background task, so this method
                // returns before it finishes and a failure is only logged.
                Task.Run(() =>
                {
                    // Each path is wrapped in double quotes so a path containing spaces still
                    // reaches the elevated runner as one argument.
                    if (!ElevatedExecutionRunner.RunElevatedExecution("dcs", "\"" + sourcePath + "\" \"" + destinationPath + "\""))
                    {
                        // The exception object is created only to carry the message; it is logged,
                        // never thrown.
                        var exception = new SupportedApplicationConfigurationException($"Could not copy '{"HeadTracker.dll"}' into '{Title}' game folder through elevated execution.");
                        this.LogError(exception.Message); 
                    }
                });
            }
        }
    }
}
