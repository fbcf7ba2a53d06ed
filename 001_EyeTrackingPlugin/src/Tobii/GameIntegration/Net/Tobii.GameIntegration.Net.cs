/*
 * Value types and enums for exchanging eye tracking data with native code: head poses, gaze
 * points, the tracker description, head view auto-centre settings and statistics events. Structs
 * keep their declared field order in unmanaged memory, whether or not they carry an explicit
 * StructLayout attribute.
 */
using System;
using System.Runtime.InteropServices;
using Object = UnityEngine.Object;

#pragma warning disable 169

namespace Tobii.GameIntegration.Net
{
    public struct Position
    {
        public float X, Y, Z;
    }

    public struct Rotation
    {
        public float Yaw;
        public float Pitch;
        public float Roll;
    }

    public struct Transformation
    {
        public Rotation Rotation;
        public Position Position;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct HeadPose
    {
        public Rotation Rotation;
        public Position Position;
        /// <summary>
        /// Head pose time stamp in microseconds, as a 64-bit integer.
        /// </summary>
        public long TimeStampMicroSeconds;
    }

    public struct GazePoint
    {
        public long TimeStampMicroSeconds;
        public float X;
        public float Y;
    }

    public enum StreamType
    {
        //ORDERING IS IMPORTANT SINCE WE USE THIS AS A ARRAY
        Presence = 0,
        /// <summary>
        /// Count ends up as 8, the number of streams above it.
        /// </summary>
        Head,
        GazeOS,
        Gaze,
        Foveation,
        EyeInfo,
        HMD,
        UnfilteredGaze,
        
        Count //always leave Count last!
    }

    [Flags]
    public enum CapabilityFlags
    {
        None = 0,

        // Streams
        Presence = 1 << 0,
        /// <summary>
        /// Combine with |, e.g. Head | Gaze is 6.
        /// </summary>
        Head = 1 << 1,
        Gaze = 1 << 2,
        Foveation = 1 << 3,

        // Extra features
        EyeInfo = 1 << 4,

        // Data regarding HMD distortion
        HMD = 1 << 5
    }

    public enum TrackerType
    {
        None,
        PC,
        HeadMountedDisplay
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct TrackerInfoInterop
    {
        public TrackerType Type;
        public CapabilityFlags Capabilities;
        public TobiiRectangle DisplayRectInOSCoordinates;
        public WidthHeight DisplaySizeMm;
        /// <summary>
        /// These are raw native pointers, copied as addresses only.
        /// </summary>
        public IntPtr Url;
        public IntPtr FriendlyName;
        public IntPtr MonitorNameInOS;

        public IntPtr ModelName;
        public IntPtr Generation;
        public IntPtr SerialNumber;
        public IntPtr FirmwareVersion;

        /// <summary>
        /// Without a MarshalAs attribute, a struct bool marshals as a 4-byte Win32 BOOL.
        /// </summary>
        public bool IsAttached;
    }

    public struct TobiiRectangle
    {
        public int Left, Top, Right, Bottom;
    }

    public struct WidthHeight
    {
        public int Width, Height;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SensitivityGradientSettings
    {
        public float Exponent;
        public float InflectionPoint;
        public float StartPoint;
        public float EndPoint;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct HeadViewAutoCenterSettings
    {
        /// <summary>
        /// Marshaled as a single byte, unlike the 4-byte default used for IsAttached.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)] public bool IsEnabled;
        public float NormalizeFasterGazeDeadZoneNormalized;
        public float ExtendedViewAngleFasterDeadZoneDegrees;

        public float MaxDistanceFromMasterCm;
        public float MaxAngularDistanceDegrees;

        public float FasterNormalizationFactor;
        public float PositionCompensationSpeed;
        public float RotationCompensationSpeed;
    }

    public enum HeadViewType
    {
        None,
        Direct,
        Dynamic
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Vector2d
    {
        public float X;
        public float Y;
    }

    /// <summary>
    /// Backed by int; values run from 0 to 6 in declaration order.
    /// </summary>
    public enum StatisticsLiteral : int
    {
        IsEnabled,
        IsDisabled,
        ChangedToEnabled,
        ChangedToDisabled,
        GameStarted,
        GameStopped,
        Separator,
    }
}
