/*
 * Passes head rotation and position to a separate helper process through the shared-memory pair
 * TobiiSimConnectData_SharedMem and TobiiSimConnectInfo_SharedMem, created without a mutex.
 * Activate starts the helper, picking the x86 or x64 executable and an optional library path
 * through the override delegate. Write first polls the status the helper reports in the info
 * segment and whether it has exited, then eases the six values and writes them. On an error status
 * or helper exit, CheckSimConnectStatus logs once and calls Deactivate. Deactivate zeroes
 * rotation, writes, and stops the helper by signalling Stop, waiting, and killing it if needed.
 */
using System;
using System.Diagnostics;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Domain.HidApis;
using Tobii.Gaming.Common.Net.Extensions;
using ILogger = Tobii.Gaming.Common.Net.Abstractions.ILogger;

namespace Tobii.GameHub.Domain.Hids
{
    public class SimConnectHid : ISixAxisOutputHid
    {
        /// <summary>
        /// This lets the caller supply a library path and choose x64. Returning false keeps the
        /// starting values of an empty path and the x86 helper, and
        /// DontOverrideSimConnectLibraryPath is the variant that always returns false.
        /// </summary>
        public delegate bool OverrideSimConnectLibraryPathDelegate(ref string libraryPath, ref bool isX64Library);
        public static bool DontOverrideSimConnectLibraryPath(ref string libraryPath, ref bool isX64Library) => false;
        private readonly SharedMemoryExtendedViewApi _sharedMemoryApi;
        private readonly OverrideSimConnectLibraryPathDelegate _overrideSimConnectLibraryPath;
        /// <summary>
        /// This is null until a launch succeeds, and null again after StopSimConnectProcess
        /// disposes it.
        /// </summary>
        private Process _simConnectProcess;
        private string _simConnectProcessName;
        private string _simConnectLibraryPath;
        /// <summary>
        /// This makes CheckSimConnectStatus report an error or exit only once per launch.
        /// </summary>
        private bool _simConnectErrorOrExitHandled;
        private readonly ILogger _logger;

        public SimConnectHid(SharedMemoryExtendedViewApi.FactoryNoMutex sharedMemoryApiFactory, OverrideSimConnectLibraryPathDelegate overrideSimConnectLibraryPath, ILogger logger)
        {
            _logger = logger;
            // Values written by this class go to the data segment. The helper's status and error
            // code are read back through Info.
            _sharedMemoryApi = sharedMemoryApiFactory.Invoke("TobiiSimConnectData_SharedMem", "TobiiSimConnectInfo_SharedMem");
            _overrideSimConnectLibraryPath = overrideSimConnectLibraryPath;
        }

        #region Implementation of IHid
        public float YawDegrees { get; set; }
        public float PitchDegrees { get; set; }
        public float RollDegrees { get; set; }
        public float XMillimeters { get; set; }
        public float YMillimeters { get; set; }
        public float ZMillimeters { get; set; }

        public string Name => "SimConnect";

        public bool RequiresConfiguration => false;

        /// <summary>
        /// Always available with nothing to deploy; problems show up only at run time through the
        /// info segment status.
        /// </summary>
        public bool CheckAvailability() { return true; }

        public void Activate(IProcessInfo processInfo)
        {
            LaunchSimConnectProcess();
        }

        public void Deactivate()
        {
            // Rotation snaps to zero with factor 1 before the helper is stopped;
            // StopSimConnectProcess then also zeroes the positions in shared memory.
            YawDegrees = 0;
            PitchDegrees = 0;
            RollDegrees = 0;
            Write(interpolationFactor: 1.0f);
            StopSimConnectProcess();
        }

        public void Write(double interpolationFactor)
        {
            // If this check deactivates, the rotation properties are already zero when the lines
            // below run. In that case this call writes zero rotation plus the current positions.
            CheckSimConnectStatus();

            // Rotations stay in degrees, clamped to ±180, and are eased. For example, with an API
            // yaw of 10, a target of 30 and factor 0.25, yaw becomes 10 + (30 - 10) * 0.25 = 15.
            _sharedMemoryApi.Yaw += (float)((YawDegrees.Clamp(-180f, 180f) - _sharedMemoryApi.Yaw) * interpolationFactor);
            _sharedMemoryApi.Pitch += (float)((PitchDegrees.Clamp(-180f, 180f) - _sharedMemoryApi.Pitch) * interpolationFactor);
            _sharedMemoryApi.Roll += (float)((RollDegrees.Clamp(-180f, 180f) - _sharedMemoryApi.Roll) * interpolationFactor);
            // Positions are clamped to ±1000 mm and divided by 1000, giving metres within ±1; for
            // example, 250 mm becomes a target of 0.25.
            _sharedMemoryApi.X += (float)(((XMillimeters.Clamp(-1000f, 1000f) / 1000) - _sharedMemoryApi.X) * interpolationFactor);
            _sharedMemoryApi.Y += (float)(((YMillimeters.Clamp(-1000f, 1000f) / 1000) - _sharedMemoryApi.Y) * interpolationFactor);
            _sharedMemoryApi.Z +=(float)(((ZMillimeters.Clamp(-1000f, 1000f) / 1000) - _sharedMemoryApi.Z) * interpolationFactor);

            _sharedMemoryApi.Write();
        }
        #endregion

        private void LaunchSimConnectProcess()
        {
            // Clears the once-only flag so errors and exit of this new launch are reported again,
            // and resets the shared memory before the helper starts.
            _simConnectErrorOrExitHandled = false;
            _sharedMemoryApi.Reset();

            var simConnectLibraryPath = "";
            var isX64Library = false;
            // The starting values matter here. When the delegate returns false, they remain an
            // empty path and x86, and the empty path goes out as an empty argument string.
            if (_overrideSimConnectLibraryPath(ref simConnectLibraryPath, ref isX64Library))
            {
                // Add quotes if path has spaces and is not already quoted.
                if (simConnectLibraryPath.Contains(" ") && simConnectLibraryPath[0] != '\"')
                {
                    // For example, C:\Sim Files\lib.dll becomes "C:\Sim Files\lib.dll", so the
                    // whole path arrives as one argument. A path that already starts with a quote
                    // is left alone.
                    simConnectLibraryPath = $"\"{simConnectLibraryPath}\"";
                }
            }
            _simConnectLibraryPath = simConnectLibraryPath;
            _simConnectProcessName = isX64Library ? "Tobii.GameHub.SimConnectX64.exe" : "Tobii.GameHub.SimConnectX86.exe";
          
            var simConnectStartInfo = new ProcessStartInfo
            {
                FileName = _simConnectProcessName,
                // Tobii.GameHub.SimConnectX86.exe arguments
                // 1 = library path (use empty string to load SimConnect.dll from WinSxS assemblies)
                Arguments = _simConnectLibraryPath,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden
            };
            try
            {
                // On a Win32Exception the failure is only logged and _simConnectProcess is left
                // unchanged.
                _simConnectProcess = Process.Start(simConnectStartInfo);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                _logger?.Write(LogEntrySeverity.Error, "Failed to launch process '" + _simConnectProcessName + " " + _simConnectLibraryPath + "'." + Environment.NewLine + "Win32Exception: " + e.Message + ".");
            }
        }

        private void StopSimConnectProcess()
        {
            // Only a running helper is signalled; if none was started or it already exited, this
            // does nothing.
            if (_simConnectProcess != null && !_simConnectProcess.HasExited)
            {
                _sharedMemoryApi.Yaw = _sharedMemoryApi.Pitch = _sharedMemoryApi.Roll = 0;
                _sharedMemoryApi.X = _sharedMemoryApi.Y = _sharedMemoryApi.Z = 0;
                // All six values are zeroed and GameHubStatus is set to Stop in one Write, before
                // waiting up to 1000 ms for the helper to exit.
                _sharedMemoryApi.GameHubStatus = GameHubToSharedMemoryStatus.Stop;
                _sharedMemoryApi.Write();
                try
                {
                    _simConnectProcess.WaitForExit(1000);
                }
                catch (Exception e)
                {
                    // A failed wait is logged only if the helper is still running. Either way, the
                    // HasExited check below decides whether to kill it.
                    if (!_simConnectProcess.HasExited)
                    {
                        _logger?.Write(LogEntrySeverity.Error, e, "Failed to stop " + _simConnectProcessName);
                        // As a last resort kill the process.
                    }
                }
                // WaitForExit(1000) returns after the timeout without throwing, so a helper that
                // ignores Stop is still alive here and gets killed.
                if (!_simConnectProcess.HasExited)
                {
                    try
                    {
                        _simConnectProcess.Kill();
                    }
                    catch (Exception ex)
                    {
                        _logger?.Write(LogEntrySeverity.Error, ex, "Failed to kill " + _simConnectProcessName);
                    }
                }
                // The handle is released and cleared whether or not Kill succeeded.
                _simConnectProcess.Dispose();
                _simConnectProcess = null;
            }
        }

        private void CheckSimConnectStatus()
        {
            // After the first reported error or exit, later Writes skip the check entirely until
            // LaunchSimConnectProcess clears the flag.
            if (!_simConnectErrorOrExitHandled)
            {
                var simConnectInfo = _sharedMemoryApi.Info;
                // Any status at or above ErrorStart counts as an error. The switch only picks the
                // log text, and values it does not list fall to the default message.
                if (simConnectInfo.Status >= SharedMemoryStatus.ErrorStart)
                {
                    switch (simConnectInfo.Status)
                    {
                        case SharedMemoryStatus.ErrorStart:
                            _logger?.Write(LogEntrySeverity.Error, "Failed to open shared memory for SimConnect." + Environment.NewLine
                                + $"Error status: {simConnectInfo.Status}. Error code: {simConnectInfo.ErrorCode}.");
                            break;
                        case SharedMemoryStatus.ErrorCreateEvent:
                            _logger?.Write(LogEntrySeverity.Error, "Failed to create SimConnect event." + Environment.NewLine
                                + $"Error status: {simConnectInfo.Status}. Error code: {simConnectInfo.ErrorCode}.");
                            break;
                        case SharedMemoryStatus.ErrorLoadingDll:
                            _logger?.Write(LogEntrySeverity.Error, "Failed to load SimConnect library from path: '" + _simConnectLibraryPath + "'." + Environment.NewLine
                                + $"Error status: {simConnectInfo.Status}. Error code: {simConnectInfo.ErrorCode}." + Environment.NewLine + "(empty path implies SimConnect.dll from WinSxS assemblies)");
                            break;
                        case SharedMemoryStatus.ErrorOpen:
                            _logger?.Write(LogEntrySeverity.Error, $"SimConnect api: Open failed." + Environment.NewLine
                                + $"Error status: {simConnectInfo.Status}. Error code: {simConnectInfo.ErrorCode}.");
                            break;
                        case SharedMemoryStatus.ErrorSubscribeToSystemEvent:
                            _logger?.Write(LogEntrySeverity.Error, $"SimConnect api: SubscribeToSystemEvent failed." + Environment.NewLine
                                + $"Error status: {simConnectInfo.Status}. Error code: {simConnectInfo.ErrorCode}.");
                            break;
                        case SharedMemoryStatus.ErrorEventAbandoned:
                            _logger?.Write(LogEntrySeverity.Error, $"SimConnect event abandoned." + Environment.NewLine
                                + $"Error status: {simConnectInfo.Status}. Error code: {simConnectInfo.ErrorCode}.");
                            break;
                        case SharedMemoryStatus.ErrorEventWaitFailed:
                            _logger?.Write(LogEntrySeverity.Error, $"SimConnect event wait failed." + Environment.NewLine
                                + $"Error status: {simConnectInfo.Status}. Error code: {simConnectInfo.ErrorCode}.");
                            break;
                        default:
                            _logger?.Write(LogEntrySeverity.Error, "Unknown error status from '" + _simConnectProcessName + "'." + Environment.NewLine +
                                $"Error status: {simConnectInfo.Status}. Error code: {simConnectInfo.ErrorCode}.");
                            break;
                    }
                    // The flag is set before Deactivate because Deactivate calls Write, which
                    // calls this method again. With the flag set, that inner call returns at once
                    // instead of looping.
                    _simConnectErrorOrExitHandled = true;
                    Deactivate();
                }
                else
                {
                    // An exit is reported only when no error status is present. Exit code 0 is
                    // logged at Debug and any other code at Error.
                    if (_simConnectProcess != null && _simConnectProcess.HasExited)
                    {
                        var message = $"'{_simConnectProcessName}' has exited with code {_simConnectProcess.ExitCode}.";

                        if (_simConnectProcess.ExitCode != 0)
                        {
                            _logger?.Write(LogEntrySeverity.Error, message);
                        }
                        else
                        {
                            _logger?.Write(LogEntrySeverity.Debug, message);
                        }
                        _simConnectErrorOrExitHandled = true;
                        Deactivate();
                    }
                }
            }
        }

        /// <summary>
        /// Nothing needs deploying, so configuration always succeeds.
        /// </summary>
        public HidConfigureResult Configure()
        {
            return HidConfigureResult.Success;
        }
    }
}
