/*
 * Feeds head rotation and position into a FreeTrackApi once FreeTrackClient.dll and
 * FreeTrackClient64.dll have been copied, byte-identical, from the application base directory into
 * the FreeTrack directory given by IGameHubPaths. Configure first checks the VC redistributable,
 * then copies through CopyFreeTrackLibraryToTemporaryDirectory and CopyFiles, and finally reruns
 * CheckAvailability to pick its result. At run time the caller sets the six axis properties and
 * calls Write on each step. Write eases the values held in the API toward scaled targets and
 * pushes them out, and Deactivate zeroes rotation with one full-weight Write.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.GameHub.Core;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Domain.HidApis;
using Tobii.GameHub.ElevatedExecution;
using Tobii.GameHub.Domain.Utils;
using Tobii.Gaming.Common.Net.Extensions;
using ILogger = Tobii.Gaming.Common.Net.Abstractions.ILogger;

namespace Tobii.GameHub.Domain.Hids
{
    public class FreeTrackHid : ISixAxisOutputHid
    {
        /// <summary>
        /// These are factory delegate signatures. The 3DOF one carries only rotation multipliers,
        /// which matches the shorter constructor that sets every position multiplier to 1.
        /// </summary>
        public delegate FreeTrackHid Factory3DOF(float rotationMultiplierYaw, float rotationMultiplierPitch, float rotationMultiplierRoll);
        public delegate FreeTrackHid Factory6DOF(float rotationMultiplierYaw, float rotationMultiplierPitch, float rotationMultiplierRoll, float positionMultiplierX, float positionMultiplierY, float positionMultiplierZ);

        /// <summary>
        /// Each name is looked up twice: in the application base directory as the copy source, and
        /// in _freeTrackDirectoryPath as the deployed copy.
        /// </summary>
        private const string FreeTrackClientFileName = "FreeTrackClient.dll";
        private const string FreeTrackClientFileNameX64 = "FreeTrackClient64.dll";

        private readonly FreeTrackApi _freeTrackApi;
        private readonly float _rotationMultiplierYaw;
        private readonly float _rotationMultiplierPitch;
        private readonly float _rotationMultiplierRoll;
        private readonly float _positionMultiplierX;
        private readonly float _positionMultiplierY;
        private readonly float _positionMultiplierZ;
        private readonly string _freeTrackDirectoryPath;
        private readonly ILogger _logger;
        private readonly IPrerequisite _prerequisite;

        public FreeTrackHid(FreeTrackApi freeTrackApi, float rotationMultiplierYaw, float rotationMultiplierPitch, float rotationMultiplierRoll, float positionMultiplierX, float positionMultiplierY, float positionMultiplierZ, IGameHubPaths gameHubPaths, ILogger logger, IPrerequisite prerequisite)
        {
            _freeTrackApi = freeTrackApi;
            _rotationMultiplierYaw = rotationMultiplierYaw;
            _rotationMultiplierPitch = rotationMultiplierPitch;
            _rotationMultiplierRoll = rotationMultiplierRoll;
            _positionMultiplierX = positionMultiplierX;
            _positionMultiplierY = positionMultiplierY;
            _positionMultiplierZ = positionMultiplierZ;
            // The path string is read once here, so a later change in IGameHubPaths is not seen by
            // this instance.
            _freeTrackDirectoryPath = gameHubPaths.FreeTrackDirectoryPath;
            _logger = logger;
            _prerequisite = prerequisite;
        }

        public FreeTrackHid(FreeTrackApi freeTrackApi, float rotationMultiplierYaw, float rotationMultiplierPitch, float rotationMultiplierRoll, IGameHubPaths gameHubPaths, ILogger logger, IPrerequisite prerequisite) : this(
            freeTrackApi, rotationMultiplierYaw, rotationMultiplierPitch, rotationMultiplierRoll, 1, 1, 1, gameHubPaths, logger, prerequisite)
        {
        }

        #region Implementation of IHid

        /// <summary>
        /// The caller sets these before each Write. Write clamps rotations to ±180 degrees, but it
        /// only scales the millimetre values by their position multipliers.
        /// </summary>
        public float YawDegrees { get; set; }
        public float PitchDegrees { get; set; }
        public float RollDegrees { get; set; }
        public float XMillimeters { get; set; }
        public float YMillimeters { get; set; }
        public float ZMillimeters { get; set; }

        public string Name => "FreeTrack";

        public bool CheckAvailability()
        {
            var sourceLibraryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FreeTrackClientFileName);
            var destinationLibraryPath = Path.Combine(_freeTrackDirectoryPath, FreeTrackClientFileName);
            var sourceLibraryPathX64 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FreeTrackClientFileNameX64);
            var destinationLibraryPathX64 = Path.Combine(_freeTrackDirectoryPath, FreeTrackClientFileNameX64);

            // This is true only when the redistributable check passes, both source libraries
            // exist, both deployed copies exist, and each deployed copy's hash matches its source.
            // The && chain stops at the first false check, so hashing runs only once all four
            // files are known to exist.
            return _prerequisite.IsCorrectVcRedistInstalled() && File.Exists(sourceLibraryPath) && File.Exists(sourceLibraryPathX64) &&
                File.Exists(destinationLibraryPath) && File.Exists(destinationLibraryPathX64) &&
                FileDeployer.ComputeFileHash(destinationLibraryPath).SequenceEqual(FileDeployer.ComputeFileHash(sourceLibraryPath)) &&
                FileDeployer.ComputeFileHash(destinationLibraryPathX64).SequenceEqual(FileDeployer.ComputeFileHash(sourceLibraryPathX64));
        }

        public bool RequiresConfiguration => true;

        /// <summary>
        /// Deploys the libraries, then rechecks; an elevated copy runs in the background, so this
        /// can report Failed even though the copy later succeeds.
        /// </summary>
        public HidConfigureResult Configure()
        {
            // Nothing is copied without the redistributable, so the result is VcRedistMissing
            // rather than a generic Failed.
            if (!_prerequisite.IsCorrectVcRedistInstalled())
            {
                return HidConfigureResult.VcRedistMissing;
            }
            CopyFreeTrackLibraryToTemporaryDirectory();
            return CheckAvailability() ? HidConfigureResult.Success : HidConfigureResult.Failed;
        }

        /// <summary>
        /// Activation starts nothing; all output goes out through Write.
        /// </summary>
        public void Activate(IProcessInfo processInfo)
        {
        }

        public void Deactivate()
        {
            // Position properties keep their values and only rotation is zeroed. A factor of 1
            // makes Write set the API rotation to exactly the zero target instead of easing toward
            // it.
            YawDegrees = 0;
            PitchDegrees = 0;
            RollDegrees = 0;
            Write(interpolationFactor: 1f);
        }

        public void Write(double interpolationFactor)
        {
            // Degrees become a fraction of a full turn. For example, YawDegrees 90 with multiplier
            // 2 gives 90/360 = 0.25, then 0.5, and the negated target is -0.5. From an API yaw of
            // 0 with interpolationFactor 0.5, the new yaw is 0 + (-0.5 - 0) * 0.5 = -0.25.
            // Clamping first keeps the fraction within ±0.5 before the multiplier.
            var yaw = YawDegrees.Clamp(-180f, 180f) / 360;
            var yawWithMultiplier = _rotationMultiplierYaw * yaw;
            // Only yaw has its sign flipped; pitch and roll keep theirs.
            _freeTrackApi.Yaw += (float)(((-yawWithMultiplier) - _freeTrackApi.Yaw) * interpolationFactor);

            var pitch = PitchDegrees.Clamp(-180f, 180f) / 360;
            var pitchWithMultiplier = _rotationMultiplierPitch * pitch;
            _freeTrackApi.Pitch += (float)((pitchWithMultiplier - _freeTrackApi.Pitch) * interpolationFactor);

            var roll = RollDegrees.Clamp(-180f, 180f) / 360;
            var rollWithMultiplier = _rotationMultiplierRoll * roll;
            _freeTrackApi.Roll += (float)((rollWithMultiplier - _freeTrackApi.Roll) * interpolationFactor);

            // Positions skip clamping and the degree-to-turn conversion. Each target is the
            // millimetre value times its multiplier, eased by the same factor.
            _freeTrackApi.X += (float)(((XMillimeters * _positionMultiplierX) - _freeTrackApi.X) * interpolationFactor);
            _freeTrackApi.Y += (float)(((YMillimeters * _positionMultiplierY) - _freeTrackApi.Y) * interpolationFactor);
            _freeTrackApi.Z += (float)(((ZMillimeters * _positionMultiplierZ) - _freeTrackApi.Z) * interpolationFactor);

            // All six fields are updated before this single push.
            _freeTrackApi.Write();
        }

        #endregion

        /// <summary>
        /// Copying happens only when both source libraries are present. If either is missing, it
        /// returns silently and the following CheckAvailability reports false.
        /// </summary>
        private void CopyFreeTrackLibraryToTemporaryDirectory()
        {
            var sourceLibraryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FreeTrackClientFileName);
            var destinationLibraryPath = Path.Combine(_freeTrackDirectoryPath, FreeTrackClientFileName);
            var sourceLibraryPathX64 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FreeTrackClientFileNameX64);
            var destinationLibraryPathX64 = Path.Combine(_freeTrackDirectoryPath, FreeTrackClientFileNameX64);

            if (!File.Exists(sourceLibraryPath) || !File.Exists(sourceLibraryPathX64))
                return;

            CopyFiles(sourceLibraryPath, destinationLibraryPath, sourceLibraryPathX64, destinationLibraryPathX64);
        }

        private void CopyFiles(string sourcePath1, string destinationPath1, string sourcePath2, string destinationPath2)
        {
            // Copying is skipped when both deployed files already match their sources by hash, so
            // repeated Configure calls do no file work once deployed.
            if (File.Exists(destinationPath1)
                && File.Exists(destinationPath2)
                && FileDeployer.ComputeFileHash(destinationPath1).SequenceEqual(FileDeployer.ComputeFileHash(sourcePath1))
                && FileDeployer.ComputeFileHash(destinationPath2).SequenceEqual(FileDeployer.ComputeFileHash(sourcePath2)))
                return;

            try
            {
                // If the first copy succeeds and the second throws, the first file stays in place
                // and the catch below handles the pair as a whole.
                FileDeployer.CopyFileAndCreateFolder(sourcePath1, destinationPath1);
                FileDeployer.CopyFileAndCreateFolder(sourcePath2, destinationPath2);
            }
            catch (UnauthorizedAccessException)
            {
                // Access denial falls back to an elevated helper run with the copyfiles verb and
                // all four paths quoted, on a background task. Configure does not wait for it, and
                // a failure there is only logged.
                Task.Run(() =>
                {
                    if (!ElevatedExecutionRunner.RunElevatedExecution("copyfiles", $"\"{sourcePath1}\" \"{destinationPath1}\" \"{sourcePath2}\" \"{destinationPath2}\""))
                    {
                        _logger.Write(LogEntrySeverity.Error, $"Could not copy files through elevated execution: {sourcePath1} -> {destinationPath1}; {sourcePath2} -> {destinationPath2}");
                    }
                });
            }
            catch (Exception e)
            {
                // Any other exception is logged and swallowed. Configure then runs
                // CheckAvailability and reports Failed if the files still differ.
                _logger.Write(LogEntrySeverity.Error, e, $"Could not copy files through elevated execution.");
            }
        }
    }
}
