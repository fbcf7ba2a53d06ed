/*
 * Exchanges extended-view camera data with another process through two named memory-mapped
 * regions. The data region, which this class writes, holds pose, third-person camera settings,
 * status and a counter; the info region, which it reads back, holds a status and error code.
 * Either constructor maps both regions and fills them with default records. The four-name form
 * guards each region with its own named mutex, while the two-name form accesses them unguarded.
 * Properties edit a private copy of the data record that only Write publishes, and the Info getter
 * refreshes its cached record from shared memory on each read.
 */
namespace Tobii.GameHub.Domain.HidApis
{
    using System;
    using System.IO.MemoryMappedFiles;
    using System.Runtime.InteropServices;
    using System.Threading;
    using Tobii.Gaming.Common.Net;

    public class SharedMemoryExtendedViewApi : DisposableBase
    {
        /// <summary>
        /// Has the same parameter list as the four-name constructor; FactoryNoMutex matches the
        /// two-name one.
        /// </summary>
        public delegate SharedMemoryExtendedViewApi Factory(string dataFileName, string dataMutexName, string infoFileName, string infoMutexName);

        public delegate SharedMemoryExtendedViewApi FactoryNoMutex(string dataFileName, string infoFileName);

        /// <summary>
        /// Fixed by the constructor; when false, both mutex fields stay null and every access path
        /// skips them.
        /// </summary>
        private readonly bool _useMutexes;

        private MemoryMappedFile _dataMemoryMappedFile;
        private MemoryMappedViewAccessor _dataMemoryMappedViewAccessor;
        private readonly Mutex _dataMutex;
        /// <summary>
        /// Local copy of the data record; properties write here and Write copies it to shared
        /// memory.
        /// </summary>
        private SharedMemoryExtendedViewData _extendedViewData;

        private MemoryMappedFile _infoMemoryMappedFile;
        private MemoryMappedViewAccessor _infoMemoryMappedViewAccessor;
        private readonly Mutex _infoMutex;
        /// <summary>
        /// Last info record read; Info returns it unchanged when the info mutex is busy.
        /// </summary>
        private SharedMemoryInfo _info;

        public SharedMemoryExtendedViewApi(string dataFileName, string dataMutexName, string infoFileName, string infoMutexName)
        {
            _useMutexes = true;
            _dataMutex = new Mutex(false, dataMutexName);
            _infoMutex = new Mutex(false, infoMutexName);

            // Mapping must come before Reset, which writes through both view accessors.
            InitializeSharedMemory(dataFileName, infoFileName);

            Reset();
        }

        public SharedMemoryExtendedViewApi(string dataFileName, string infoFileName)
        {
            _useMutexes = false;
            InitializeSharedMemory(dataFileName, infoFileName);

            Reset();
        }

        /// <summary>
        /// Carried inside the data record, so a change reaches the other process only after Write.
        /// </summary>
        public GameHubToSharedMemoryStatus GameHubStatus
        {
            get => _extendedViewData.GameHubStatus;
            set => _extendedViewData.GameHubStatus = value;
        }

        public float Yaw
        {
            get => _extendedViewData.Yaw;
            set => _extendedViewData.Yaw = value;
        }

        public float Pitch
        {
            get => _extendedViewData.Pitch;
            set => _extendedViewData.Pitch = value;
        }

        public float Roll
        {
            get => _extendedViewData.Roll;
            set => _extendedViewData.Roll = value;
        }

        public float X
        {
            get => _extendedViewData.X;
            set => _extendedViewData.X = value;
        }

        public float Y
        {
            get => _extendedViewData.Y;
            set => _extendedViewData.Y = value;
        }

        public float Z
        {
            get => _extendedViewData.Z;
            set => _extendedViewData.Z = value;
        }

        /// <summary>
        /// Stored as an int, 1 for true and 0 for false, because the shared record uses int flags;
        /// the other three flags below follow the same rule.
        /// </summary>
        public bool IsThirdPersonCameraEnabled
        {
            get => _extendedViewData.IsThirdPersonCameraEnabled != 0;
            set => _extendedViewData.IsThirdPersonCameraEnabled = value ? 1 : 0;
        }

        public bool IsThirdPersonCameraOrbital
        {
            get => _extendedViewData.IsThirdPersonCameraOrbital != 0;
            set => _extendedViewData.IsThirdPersonCameraOrbital = value ? 1 : 0;
        }

        public float ThirdPersonCameraDistance
        {
            get => _extendedViewData.ThirdPersonCameraDistance;
            set => _extendedViewData.ThirdPersonCameraDistance = value;
        }

        /// <summary>
        /// Maps to IsThirdPersonCameraRollEnabled in the record.
        /// </summary>
        public bool IsRollEnabled
        {
            get => _extendedViewData.IsThirdPersonCameraRollEnabled != 0;
            set => _extendedViewData.IsThirdPersonCameraRollEnabled = value ? 1 : 0;
        }

        /// <summary>
        /// Maps to IsThirdPersonCameraHeadPositionEnabled in the record.
        /// </summary>
        public bool IsHeadPositionEnabled
        {
            get => _extendedViewData.IsThirdPersonCameraHeadPositionEnabled != 0;
            set => _extendedViewData.IsThirdPersonCameraHeadPositionEnabled = value ? 1 : 0;
        }

        /// <summary>
        /// With mutexes the wait is 0 ms, so when the other process holds the lock the previously
        /// read record is returned and may be one read old. An abandoned mutex still grants
        /// ownership to this thread, so the region is read and the mutex released just as on the
        /// normal path.
        /// </summary>
        public SharedMemoryInfo Info
        {
            get
            {
                if (_useMutexes)
                {
                    try
                    {
                        if (_infoMutex.WaitOne(TimeSpan.FromMilliseconds(0.0)))
                        {
                            _infoMemoryMappedViewAccessor.Read(0, out _info);
                            _infoMutex.ReleaseMutex();
                        }
                    }
                    catch (AbandonedMutexException)
                    {
                        _infoMemoryMappedViewAccessor.Read(0, out _info);
                        _infoMutex.ReleaseMutex();
                    }
                }
                else
                {
                    _infoMemoryMappedViewAccessor.Read(0, out _info);
                }

                return _info;
            }
        }

        /// <summary>
        /// Publishes a default data record and a default info record straight to shared memory
        /// without taking either mutex, leaving the local copies equal to those defaults.
        /// </summary>
        public void Reset()
        {
            Yaw = 0f;
            Pitch = 0f;
            Roll = 0f;
            X = 0f;
            Y = 0f;
            Z = 0f;
            GameHubStatus = GameHubToSharedMemoryStatus.KeepRunning;
            _extendedViewData = new SharedMemoryExtendedViewData();
            _dataMemoryMappedViewAccessor.Write(0, ref _extendedViewData);

            _info = new SharedMemoryInfo();
            _infoMemoryMappedViewAccessor.Write(0, ref _info);
        }

        public void Write()
        {
            // DataId rises on every call, even when the mutex wait then times out and nothing is
            // written; for example, from 0 a timed-out call leaves 1 locally and the next
            // successful call publishes 2.
            var data = _extendedViewData;
            data.DataId++;
            _extendedViewData = data;

            if (_useMutexes)
            {
                bool acquired;
                try
                {
                    // Waits at most 1 ms; on timeout the frame is dropped rather than blocking the
                    // caller.
                    acquired = _dataMutex.WaitOne(TimeSpan.FromMilliseconds(1.0));
                }
                catch (AbandonedMutexException)
                {
                    // An abandoned mutex is still owned by this thread afterwards, so the write
                    // proceeds and the mutex is released as usual.
                    acquired = true;
                }

                if (!acquired)
                {
                    return;
                }
                
                // The whole record is copied to offset 0 in one block, then the mutex is released
                // at once.
                _dataMemoryMappedViewAccessor.Write(0, ref data);
                _dataMutex.ReleaseMutex();
            }
            else
            {
                _dataMemoryMappedViewAccessor.Write(0, ref data);
            }
        }

        protected override void DisposeManagedResources()
        {
            _dataMemoryMappedViewAccessor.Dispose();
            _dataMemoryMappedFile.Dispose();
            _infoMemoryMappedViewAccessor.Dispose();
            _infoMemoryMappedFile.Dispose();
            // The mutex fields are null in the two-name form, so they are disposed only when
            // mutexes were created.
            if (_useMutexes)
            {
                _dataMutex.Dispose();
                _infoMutex.Dispose();
            }
        }

        /// <summary>
        /// Creates each named region or attaches to an existing one, sized to its struct, and
        /// overwrites it with a default record, so contents left by an earlier session or the other
        /// process are cleared. Runs without taking the mutexes.
        /// </summary>
        protected void InitializeSharedMemory(string dataFileName, string infoFileName)
        {
            _dataMemoryMappedFile = MemoryMappedFile.CreateOrOpen(dataFileName, Marshal.SizeOf(typeof(SharedMemoryExtendedViewData)));
            _dataMemoryMappedViewAccessor = _dataMemoryMappedFile.CreateViewAccessor();

            _extendedViewData = new SharedMemoryExtendedViewData();
            _dataMemoryMappedViewAccessor.Write(0, ref _extendedViewData);

            _infoMemoryMappedFile = MemoryMappedFile.CreateOrOpen(infoFileName, Marshal.SizeOf(typeof(SharedMemoryInfo)));
            _infoMemoryMappedViewAccessor = _infoMemoryMappedFile.CreateViewAccessor();

            _info = new SharedMemoryInfo();
            _infoMemoryMappedViewAccessor.Write(0, ref _info);
        }
    }

    /// <summary>
    /// Shared data record laid out in declaration order. Field order and types fix the offsets the
    /// other process reads, so reordering or retyping members changes the shared layout; flags are
    /// ints holding 1 or 0.
    /// </summary>
    public struct SharedMemoryExtendedViewData
    {
        public GameHubToSharedMemoryStatus GameHubStatus { get; set; }
        public int DataId { get; set; }
        public float Yaw { get; set; }
        public float Pitch { get; set; }
        public float Roll { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public int IsThirdPersonCameraEnabled { get; set; }
        public int IsThirdPersonCameraOrbital { get; set; }
        public float ThirdPersonCameraDistance { get; set; }
        public int IsThirdPersonCameraRollEnabled { get; set; }
        public int IsThirdPersonCameraHeadPositionEnabled { get; set; }

        #region Equality Members
        /// <summary>
        /// Compares all thirteen fields; the float fields use float.Equals, which treats NaN as
        /// equal to NaN.
        /// </summary>
        public bool Equals(SharedMemoryExtendedViewData other)
        {
            return GameHubStatus.Equals(other.GameHubStatus) && DataId.Equals(other.DataId) && Yaw.Equals(other.Yaw) && Pitch.Equals(other.Pitch) && Roll.Equals(other.Roll) && X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z) && IsThirdPersonCameraEnabled.Equals(other.IsThirdPersonCameraEnabled) && IsThirdPersonCameraOrbital.Equals(other.IsThirdPersonCameraOrbital) && ThirdPersonCameraDistance.Equals(other.ThirdPersonCameraDistance) && IsThirdPersonCameraRollEnabled.Equals(other.IsThirdPersonCameraRollEnabled) && IsThirdPersonCameraHeadPositionEnabled.Equals(other.IsThirdPersonCameraHeadPositionEnabled);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is SharedMemoryExtendedViewData && Equals((SharedMemoryExtendedViewData) obj);
        }

        public static bool operator ==(SharedMemoryExtendedViewData a, SharedMemoryExtendedViewData b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(SharedMemoryExtendedViewData a, SharedMemoryExtendedViewData b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Same 397 multiply-xor chain as the other records, in the order Equals checks fields, so
        /// equal records hash equal.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = GameHubStatus.GetHashCode();
                hashCode = (hashCode * 397) ^ DataId.GetHashCode();
                hashCode = (hashCode * 397) ^ Yaw.GetHashCode();
                hashCode = (hashCode * 397) ^ Pitch.GetHashCode();
                hashCode = (hashCode * 397) ^ Roll.GetHashCode();
                hashCode = (hashCode * 397) ^ X.GetHashCode();
                hashCode = (hashCode * 397) ^ Y.GetHashCode();
                hashCode = (hashCode * 397) ^ Z.GetHashCode();
                hashCode = (hashCode * 397) ^ IsThirdPersonCameraEnabled.GetHashCode();
                hashCode = (hashCode * 397) ^ IsThirdPersonCameraOrbital.GetHashCode();
                hashCode = (hashCode * 397) ^ ThirdPersonCameraDistance.GetHashCode();
                hashCode = (hashCode * 397) ^ IsThirdPersonCameraRollEnabled.GetHashCode();
                hashCode = (hashCode * 397) ^ IsThirdPersonCameraHeadPositionEnabled.GetHashCode();
                return hashCode;
            }
        }
        #endregion
    }

    /// <summary>
    /// Status record written by the other process; this class only fills it with defaults at
    /// startup and in Reset, and otherwise reads it through Info.
    /// </summary>
    public struct SharedMemoryInfo
    {
        public SharedMemoryStatus Status { get; set; }

        public UInt32 ErrorCode { get; set; }

        #region Equality Members

        public bool Equals(SharedMemoryInfo other)
        {
            return Status.Equals(other.Status) && ErrorCode.Equals(other.ErrorCode);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is SharedMemoryInfo && Equals((SharedMemoryInfo) obj);
        }

        public static bool operator ==(SharedMemoryInfo a, SharedMemoryInfo b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(SharedMemoryInfo a, SharedMemoryInfo b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the two fields with the same 397 multiply-xor step used by the other
                // records.
                return (Status.GetHashCode() * 397) ^ ErrorCode.GetHashCode();
            }
        }

        #endregion
    }
}
