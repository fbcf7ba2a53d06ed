/*
 * Sends head rotation, position and third-person camera settings to a plugin through a
 * shared-memory pair. Both names end in the given version string, so each version uses its own
 * segments. Configure copies the plugin file from the source path to the target path when their
 * hashes differ, falling back to an elevated copy on access denial, then rechecks availability by
 * hash. Activate only resets shared memory. Write checks the info status, eases the six values,
 * copies the camera settings and writes, and Deactivate zeroes everything and signals Stop.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Domain.HidApis;
using Tobii.GameHub.ElevatedExecution;
using Tobii.GameHub.Domain.Utils;
using Tobii.Gaming.Common.Net.Extensions;
using ILogger = Tobii.Gaming.Common.Net.Abstractions.ILogger;

namespace Tobii.GameHub.Domain.Hids
{
    public class XPlaneHid : ISixAxisOutputHid, IThirdPersonCameraSettings
    {
        public delegate XPlaneHid Factory(Func<string> getPluginSourcePath, Func<string> getPluginTargetPath, string xPlaneVersion);

        private readonly SharedMemoryExtendedViewApi _sharedMemoryApi;

        /// <summary>
        /// These run on every Configure and CheckAvailability, so a changed path is picked up
        /// without rebuilding the instance.
        /// </summary>
        private readonly Func<string> _getPluginSourcePath;
        private readonly Func<string> _getPluginTargetPath;
        private readonly ILogger _logger;
        private bool _isDeactivating;

        public XPlaneHid(SharedMemoryExtendedViewApi.FactoryNoMutex sharedMemoryApiFactory, Func<string> getPluginSourcePath, Func<string> getPluginTargetPath, string xPlaneVersion, ILogger logger)
        {
            _sharedMemoryApi = sharedMemoryApiFactory.Invoke("TobiiXPlaneData_SharedMem_" + xPlaneVersion, "TobiiXPlaneInfo_SharedMem_" + xPlaneVersion);
            _getPluginSourcePath = getPluginSourcePath;
            _getPluginTargetPath = getPluginTargetPath;
            _logger = logger;
        }

        #region Implementation of IHid

        public float YawDegrees { get; set; }
        public float PitchDegrees { get; set; }
        public float RollDegrees { get; set; }
        public float XMillimeters { get; set; }
        public float YMillimeters { get; set; }
        public float ZMillimeters { get; set; }

        /// <summary>
        /// The defaults are: camera enabled, orbital, distance 75, roll and head position on. The
        /// constructor does not call this, so until something does, every flag is false and the
        /// distance is 0.
        /// </summary>
        public void SetDefaults()
        {
            IsThirdPersonCameraEnabled = true;
            IsThirdPersonCameraOrbital = true;
            ThirdPersonCameraDistance = 75f;
            IsThirdPersonCameraRollEnabled = true;
            IsThirdPersonCameraHeadPositionEnabled = true;
        }

        public bool IsThirdPersonCameraEnabled { get; set; }
        public bool IsThirdPersonCameraOrbital { get; set; }
        public float ThirdPersonCameraDistance { get; set; }
        public bool IsThirdPersonCameraRollEnabled { get; set; }
        public bool IsThirdPersonCameraHeadPositionEnabled { get; set; }

        public string Name => "XPlane";

        public bool RequiresConfiguration => true;

        public HidConfigureResult Configure()
        {
            var sourcePath = _getPluginSourcePath();
            var destinationPath = _getPluginTargetPath();

            // The copy is skipped when either path is null or empty. CheckAvailability then
            // decides the result, so an empty target yields Failed.
            if (sourcePath.IsNotNullAndNotEmpty() && destinationPath.IsNotNullAndNotEmpty())
            {
                CopyFile(sourcePath, destinationPath);
            }

            return CheckAvailability() ? HidConfigureResult.Success : HidConfigureResult.Failed;
        }

        public bool CheckAvailability()
        {
            var sourcePath = _getPluginSourcePath();
            var destinationPath = _getPluginTargetPath();
            // Hashes are compared only after the target is known to exist, because && stops at the
            // first false check. Equal hashes mean the deployed plugin matches its source.
            return destinationPath.IsNotNullAndNotEmpty() && File.Exists(destinationPath) && FileDeployer.ComputeFileHash(sourcePath).SequenceEqual(FileDeployer.ComputeFileHash(destinationPath));
        }

        public void Activate(IProcessInfo processInfo = null)
        {
            // Activation starts nothing; it only resets the shared memory.
            _sharedMemoryApi.Reset();
        }

        public void Deactivate()
        {
            YawDegrees = 0;
            PitchDegrees = 0;
            RollDegrees = 0;
            // The Write inside calls CheckStatus, which skips Deactivate while this one is running.
            _isDeactivating = true;
            try
            {
                Write(interpolationFactor: 1f);
            }
            finally
            {
                _isDeactivating = false;
            }
            // The Write above left the position fields at the current millimetre targets, because
            // only rotation properties were zeroed. So all six are zeroed explicitly here,
            // together with the Stop status.
            _sharedMemoryApi.Yaw = _sharedMemoryApi.Pitch = _sharedMemoryApi.Roll = 0;
            _sharedMemoryApi.X = _sharedMemoryApi.Y = _sharedMemoryApi.Z = 0;
            _sharedMemoryApi.GameHubStatus = GameHubToSharedMemoryStatus.Stop;
            _sharedMemoryApi.Write();
        }

        public void Write(double interpolationFactor)
        {
            // There is no once-only flag here, so a lasting error status triggers Deactivate on
            // every Write while it persists.
            CheckStatus();

            _sharedMemoryApi.Yaw += (float)((YawDegrees.Clamp(-180f, 180f) - _sharedMemoryApi.Yaw) * interpolationFactor);
            _sharedMemoryApi.Pitch += (float)((PitchDegrees.Clamp(-180f, 180f) - _sharedMemoryApi.Pitch) * interpolationFactor);
            _sharedMemoryApi.Roll += (float)((RollDegrees.Clamp(-180f, 180f) - _sharedMemoryApi.Roll) * interpolationFactor);
            // Positions use the same easing as rotations; for example, -1500 mm clamps to -1000
            // and becomes a target of -1.
            _sharedMemoryApi.X += (float)(((XMillimeters.Clamp(-1000f, 1000f) / 1000) - _sharedMemoryApi.X) * interpolationFactor);
            _sharedMemoryApi.Y += (float)(((YMillimeters.Clamp(-1000f, 1000f) / 1000) - _sharedMemoryApi.Y) * interpolationFactor);
            _sharedMemoryApi.Z += (float)(((ZMillimeters.Clamp(-1000f, 1000f) / 1000) - _sharedMemoryApi.Z) * interpolationFactor);

            // Camera settings are copied as they are, with no easing.
            _sharedMemoryApi.IsThirdPersonCameraEnabled = IsThirdPersonCameraEnabled;
            _sharedMemoryApi.IsThirdPersonCameraOrbital = IsThirdPersonCameraOrbital;
            _sharedMemoryApi.ThirdPersonCameraDistance = ThirdPersonCameraDistance;
            _sharedMemoryApi.IsRollEnabled = IsThirdPersonCameraRollEnabled;
            _sharedMemoryApi.IsHeadPositionEnabled = IsThirdPersonCameraHeadPositionEnabled;
            _sharedMemoryApi.Write();
        }

        #endregion

        private void CopyFile(string sourcePath, string destinationPath)
        {
            if (File.Exists(destinationPath)
                && FileDeployer.ComputeFileHash(destinationPath).SequenceEqual(FileDeployer.ComputeFileHash(sourcePath)))
                return;

            try
            {
                FileDeployer.CopyFileAndCreateFolder(sourcePath, destinationPath);
            }
            catch (UnauthorizedAccessException)
            {
                // Access denial falls back to the elevated copyfiles helper on a background task.
                // Configure does not wait for it, so its CheckAvailability may run before the copy
                // finishes.
                Task.Run(() =>
                {
                    if (!ElevatedExecutionRunner.RunElevatedExecution("copyfiles", $"\"{sourcePath}\" \"{destinationPath}\""))
                    {
                        _logger.Write(LogEntrySeverity.Error, $"Could not copy files through elevated execution: {sourcePath} -> {destinationPath}");
                    }
                });
            }
            catch (Exception e)
            {
                _logger.Write(LogEntrySeverity.Error, e, $"Could not copy files through elevated execution.");
            }
        }

        private void CheckStatus()
        {
            if (!_isDeactivating && _sharedMemoryApi.Info.Status >= SharedMemoryStatus.ErrorStart)
            {
                Deactivate();
            }
        }
    }
}
