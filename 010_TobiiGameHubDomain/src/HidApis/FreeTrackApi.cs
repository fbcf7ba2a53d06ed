/*
 * Publishes head-pose data to other processes through the FreeTrack shared-memory interface: a
 * named memory-mapped region holding one FreeTrackData record, guarded by a named mutex.
 * Construction points the FreeTrack client registry value at GameHub's FreeTrack directory,
 * keeping the prior value. It then maps the region, loads its current contents and zeroes the
 * pose. Callers set the pose properties, which change only a private copy, and then call Write to
 * push the whole record. Disposal restores the registry value and releases the mutex and mapping.
 */
namespace Tobii.GameHub.Domain.HidApis
{
    using System;
    using System.IO;
    using System.IO.MemoryMappedFiles;
    using System.Runtime.InteropServices;
    using System.Threading;
    using Microsoft.Win32;
    using Tobii.Gaming.Common.Net;
    using Tobii.Gaming.Common.Net.Abstractions;
    using Tobii.GameHub.Core;

    public class FreeTrackApi : DisposableBase
    {
        private readonly ILogger _logger;
        private readonly MemoryMappedFile _memoryMappedFile;
        private readonly MemoryMappedViewAccessor _memoryMappedViewAccessor;
        private readonly Mutex _mutex;
        private FreeTrackData _freeTrackData;
        private readonly string _registryKeyName;
        private readonly string _registryValueName;
        /// <summary>
        /// Value found before construction, or null if there was none; Dispose writes it back.
        /// </summary>
        private readonly string _previousRegistryValue;

        private readonly string _registryLocalKeyName = @"Software\Freetrack\FreetrackClient";

        public FreeTrackApi(IGameHubPaths gameHubPaths, ILogger logger)
        {
            _logger = logger;
            // Registry.GetValue and SetValue take a full key name including the hive, so the
            // HKEY_CURRENT_USER name is prefixed here.
            _registryKeyName = Registry.CurrentUser.Name + @"\" + _registryLocalKeyName;
            _registryValueName = "Path";
            // Read before overwriting so Dispose can restore it.
            _previousRegistryValue = Registry.GetValue(_registryKeyName, _registryValueName, null) as string;
            var freeTrackDirectoryPath = gameHubPaths.FreeTrackDirectoryPath;
            try
            {
                // A failure is logged and construction continues; shared memory still works, and
                // only the registry path is left as it was.
                Registry.SetValue(_registryKeyName, _registryValueName, freeTrackDirectoryPath);
            }
            catch (Exception ex)
            {
                _logger.Write(LogEntrySeverity.Error, ex, "Failed to write to registry");
            }

            // CreateOrOpen attaches to a region of this name if one already exists, otherwise it
            // creates one sized exactly to the struct.
            _memoryMappedFile = MemoryMappedFile.CreateOrOpen("FT_SharedMem", Marshal.SizeOf(typeof(FreeTrackData)));
            _memoryMappedViewAccessor = _memoryMappedFile.CreateViewAccessor();
            _mutex = new Mutex(false, "FT_Mutext");
            _freeTrackData = new FreeTrackData();

            // Starting from the region's existing bytes keeps fields this class never sets, such
            // as DataId, the Raw values and X2 to Y4, as another writer left them.
            _memoryMappedViewAccessor.Read(0, out _freeTrackData);

            // Zeroes only the pose and first-point fields in the local copy; shared memory is
            // unchanged until Write.
            Reset();
        }

        /// <summary>
        /// Each setter edits the mutable _freeTrackData field in place; the value reaches other
        /// processes only through Write.
        /// </summary>
        public float Yaw
        {
            get => _freeTrackData.Yaw;
            set => _freeTrackData.Yaw = value;
        }

        public float Pitch
        {
            get => _freeTrackData.Pitch;
            set => _freeTrackData.Pitch = value;
        }

        public float Roll
        {
            get => _freeTrackData.Roll;
            set => _freeTrackData.Roll = value;
        }

        public float X
        {
            get => _freeTrackData.X;
            set => _freeTrackData.X = value;
        }

        public float Y
        {
            get => _freeTrackData.Y;
            set => _freeTrackData.Y = value;
        }

        public float Z
        {
            get => _freeTrackData.Z;
            set => _freeTrackData.Z = value;
        }

        public float X1
        {
            get => _freeTrackData.X1;
            set => _freeTrackData.X1 = value;
        }

        public float Y1
        {
            get => _freeTrackData.Y1;
            set => _freeTrackData.Y1 = value;
        }

        private void Reset()
        {
            Yaw = 0f;
            Pitch = 0f;
            Roll = 0f;
            X = 0f;
            Y = 0f;
            Z = 0f;
            X1 = 0f;
            Y1 = 0f;
        }

        public void Write()
        {
            // DataId rises on every call, even when the mutex wait below times out and nothing is
            // written; for example, from DataId 5 a timed-out call leaves 6 locally and the next
            // successful call publishes 7, so readers see a jump rather than a repeat.
            var freeTrackData = _freeTrackData;
            freeTrackData.DataId++;
            // The same camera size is reported on every write.
            freeTrackData.CamWidth = 1920;
            freeTrackData.CamHeight = 1080;
            _freeTrackData = freeTrackData;
            bool acquired;
            try
            {
                // Waits at most 1 ms so a reader holding the lock cannot stall the caller; on
                // timeout this frame is dropped.
                acquired = _mutex.WaitOne(TimeSpan.FromMilliseconds(1.0));
            }
            catch (AbandonedMutexException)
            {
                // Ownership passes to this thread when the previous owner exited without releasing.
                acquired = true;
            }

            if (!acquired)
            {
                return;
            }

            // The whole record is copied to offset 0 in one block, matching the struct's layout.
            _memoryMappedViewAccessor.Write(0, ref freeTrackData);
            // Released right after the copy so readers are held off only for the write itself.
            _mutex.ReleaseMutex();
        }

        protected override void DisposeManagedResources()
        {
            try
            {
                // When no value existed before, an empty string is written, so the value remains
                // present but empty instead of being deleted.
                Registry.SetValue(_registryKeyName, _registryValueName, _previousRegistryValue ?? string.Empty);
            }
            catch (Exception ex)
            {
                _logger.Write(LogEntrySeverity.Error, ex, "Failed to write to registry");
            }

            _mutex.Dispose();
            _memoryMappedViewAccessor.Dispose();
            _memoryMappedFile.Dispose();
        }
    }

    /// <summary>
    /// Shared-memory record. Its fields follow declaration order under the struct's default
    /// sequential layout: 3 ints then 20 floats, 92 bytes. Reordering, adding or retyping members
    /// changes what other processes read at each offset.
    /// </summary>
    public struct FreeTrackData
    {
        public int DataId { get; set; }
        public int CamWidth { get; set; }
        public int CamHeight { get; set; }
        public float Yaw { get; set; }
        public float Pitch { get; set; }
        public float Roll { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public float RawYaw { get; set; }
        public float RawPitch { get; set; }
        public float RawRoll { get; set; }
        public float RawX { get; set; }
        public float RawY { get; set; }
        public float RawZ { get; set; }
        public float X1 { get; set; }
        public float Y1 { get; set; }
        public float X2 { get; set; }
        public float Y2 { get; set; }
        public float X3 { get; set; }
        public float Y3 { get; set; }
        public float X4 { get; set; }
        public float Y4 { get; set; }
        
        #region Equality Members

        /// <summary>
        /// float.Equals counts NaN as equal to NaN, unlike ==, so a record holding NaN fields still
        /// equals itself.
        /// </summary>
        public bool Equals(FreeTrackData other)
        {
            return DataId == other.DataId && CamWidth == other.CamWidth &&
                   CamHeight == other.CamHeight && Yaw.Equals(other.Yaw) &&
                   Pitch.Equals(other.Pitch) && Roll.Equals(other.Roll) &&
                   X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z) &&
                   RawYaw.Equals(other.RawYaw) && RawPitch.Equals(other.RawPitch) &&
                   RawRoll.Equals(other.RawRoll) && RawX.Equals(other.RawX) &&
                   RawY.Equals(other.RawY) && RawZ.Equals(other.RawZ) &&
                   X1.Equals(other.X1) && Y1.Equals(other.Y1) && X2.Equals(other.X2) &&
                   Y2.Equals(other.Y2) && X3.Equals(other.X3) && Y3.Equals(other.Y3) &&
                   X4.Equals(other.X4) && Y4.Equals(other.Y4);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            // A boxed value of any other type compares unequal.
            return obj is FreeTrackData && Equals((FreeTrackData) obj);
        }

        public static bool operator ==(FreeTrackData a, FreeTrackData b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(FreeTrackData a, FreeTrackData b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Multiply-by-397 and xor chain over every field, in the same order as Equals, so equal
        /// records hash equal; unchecked lets the products wrap instead of throwing in a checked
        /// build.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = DataId;
                hashCode = (hashCode * 397) ^ CamWidth;
                hashCode = (hashCode * 397) ^ CamHeight;
                hashCode = (hashCode * 397) ^ Yaw.GetHashCode();
                hashCode = (hashCode * 397) ^ Pitch.GetHashCode();
                hashCode = (hashCode * 397) ^ Roll.GetHashCode();
                hashCode = (hashCode * 397) ^ X.GetHashCode();
                hashCode = (hashCode * 397) ^ Y.GetHashCode();
                hashCode = (hashCode * 397) ^ Z.GetHashCode();
                hashCode = (hashCode * 397) ^ RawYaw.GetHashCode();
                hashCode = (hashCode * 397) ^ RawPitch.GetHashCode();
                hashCode = (hashCode * 397) ^ RawRoll.GetHashCode();
                hashCode = (hashCode * 397) ^ RawX.GetHashCode();
                hashCode = (hashCode * 397) ^ RawY.GetHashCode();
                hashCode = (hashCode * 397) ^ RawZ.GetHashCode();
                hashCode = (hashCode * 397) ^ X1.GetHashCode();
                hashCode = (hashCode * 397) ^ Y1.GetHashCode();
                hashCode = (hashCode * 397) ^ X2.GetHashCode();
                hashCode = (hashCode * 397) ^ Y2.GetHashCode();
                hashCode = (hashCode * 397) ^ X3.GetHashCode();
                hashCode = (hashCode * 397) ^ Y3.GetHashCode();
                hashCode = (hashCode * 397) ^ X4.GetHashCode();
                hashCode = (hashCode * 397) ^ Y4.GetHashCode();
                return hashCode;
            }
        }

        #endregion
    }
}
