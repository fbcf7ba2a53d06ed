/*
 * Launches the calibration tool with a mode argument, using a registry key wrapper to find whether
 * it is installed and where. DisplaySetup, NewCalibration and ReCalibration differ only in the
 * argument they pass, and each call blocks until the tool's process exits.
 */
using System.Diagnostics;
using Tobii.GameHub.Core.Registry;
using Tobii.GameHub.Domain.Exceptions;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.Gaming.Common.Net.Extensions;

namespace Tobii.GameHub.Domain.Utils
{
    internal class TrackerConfiguration : ITrackerConfiguration
    {
        private readonly ITobiiConfigurationToolRegistryKey _tobiiConfigurationRegistryKey;
        public TrackerConfiguration(ITobiiConfigurationToolRegistryKey tobiiConfigurationRegistryKey)
        {
            _tobiiConfigurationRegistryKey = tobiiConfigurationRegistryKey;
        }

        public bool ToolsInstalled
        {
            get
            {
                try
                {
                    // Only a missing registry key counts as not installed; any other exception
                    // from the wrapper reaches the caller.
                    return _tobiiConfigurationRegistryKey.IsInstalled;
                }
                catch (RegistryKeyNotFoundException)
                {
                }

                return false;
            }
        }

        public void DisplaySetup()
        {
            LaunchCalibrationTool("-S");
        }

        public void NewCalibration()
        {
            LaunchCalibrationTool("-N");
        }

        public void ReCalibration()
        {
            LaunchCalibrationTool("-C");
        }

        private string GetTobiiConfigurationToolPath()
        {
            if (ToolsInstalled)
            {
                return _tobiiConfigurationRegistryKey.Path;
            }

            // An empty path means the tool is not installed, and LaunchCalibrationTool then starts
            // nothing.
            return "";
        }

        private void LaunchCalibrationTool(string arguments)
        {
            var installedPath = GetTobiiConfigurationToolPath();
            if (!installedPath.IsNullOrEmpty())
            {
                var process = new Process
                              {
                                  StartInfo = new ProcessStartInfo
                                              {
                                                  FileName = installedPath,
                                                  Arguments = arguments
                                              }
                              };
                process.Start();
                // Blocks the calling thread until the tool exits; the exit code is not read.
                process.WaitForExit();
            }
        }
    }
}
