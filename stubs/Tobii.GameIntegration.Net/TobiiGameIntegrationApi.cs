// Stand-in for the eye-tracker game integration SDK's API class (TobiiGameIntegrationApi) and the types its callers
// use beside the structs in 001's Tobii.GameIntegration.Net.cs. A tracker is connected while the environment
// variable EYETRACKER_STANDIN names an existing file; each line of it is one sample:
//   gazeX gazeY [yaw pitch roll [x y z]]
// gaze in window units (0..1, origin bottom left; reported as -1..1 around the centre), head rotation in degrees,
// head position in millimetres; '#' starts a comment. Each Update() takes the next line (the last line holds).
// The extended-view transformation is the head pose relative to the default head pose, each axis scaled by its
// sensitivity and shaped by its curve up to its limit, plus the gaze offset times the gaze limits.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;

namespace Tobii.GameIntegration.Net
{
    public struct FloatMinMax
    {
        public float Min;
        public float Max;
    }

    public struct SettingMetadata
    {
        public FloatMinMax MinMaxRange;
    }

    public struct FloatSetting
    {
        public float Value;
        public SettingMetadata Metadata;

        public FloatSetting(float value, float min, float max)
        {
            Value = value;
            Metadata = new SettingMetadata { MinMaxRange = new FloatMinMax { Min = min, Max = max } };
        }
    }

    public struct BoolSetting
    {
        public bool Value;
    }

    public struct AxisSettings
    {
        public FloatSetting Limit;
        public FloatSetting SensitivityScaling;
        public FloatSetting DeadZoneNorm;
        public FloatSetting SCurveMidPointNorm;
        public FloatSetting SCurveStrengthNorm;

        internal AxisSettings(float limit, float maxLimit)
        {
            Limit = new FloatSetting(limit, 0f, maxLimit);
            SensitivityScaling = new FloatSetting(1.5f, 0f, 5f);
            DeadZoneNorm = new FloatSetting(0f, 0f, 1f);
            SCurveMidPointNorm = new FloatSetting(0.5f, 0f, 1f);
            SCurveStrengthNorm = new FloatSetting(0f, 0f, 1f);
        }
    }

    public struct ExtendedViewSettings
    {
        public FloatSetting GazeResponsiveness;
        public FloatSetting GazeYawLimitDegrees;
        public FloatSetting GazePitchUpLimitDegrees;
        public FloatSetting GazePitchDownLimitDegrees;
        public BoolSetting HeadTrackingEnabled;
        public BoolSetting HeadTrackingAutoReset;
        public BoolSetting HeadRotationRollEnabled;
        public BoolSetting HeadPositionEnabled;
        public BoolSetting RelativeHeadPositionEnabled;
        public BoolSetting RotateAxisSettingsWithHead;
        public AxisSettings HeadYawLeftDegrees;
        public AxisSettings HeadYawRightDegrees;
        public AxisSettings HeadPitchDownDegrees;
        public AxisSettings HeadPitchUpDegrees;
        public AxisSettings HeadRollLeftDegrees;
        public AxisSettings HeadRollRightDegrees;
        public AxisSettings HeadXLeftMm;
        public AxisSettings HeadXRightMm;
        public AxisSettings HeadYDownMm;
        public AxisSettings HeadYUpMm;
        public AxisSettings HeadZBackMm;
        public AxisSettings HeadZForwardMm;

        /// <summary>
        /// With <paramref name="useDefaults"/> the stand-in's defaults, else all zero.
        /// </summary>
        public ExtendedViewSettings(bool useDefaults) : this()
        {
            if (!useDefaults)
                return;
            GazeResponsiveness = new FloatSetting(0.5f, 0f, 1f);
            GazeYawLimitDegrees = new FloatSetting(15f, 0f, 45f);
            GazePitchUpLimitDegrees = new FloatSetting(10f, 0f, 30f);
            GazePitchDownLimitDegrees = new FloatSetting(10f, 0f, 30f);
            HeadTrackingEnabled.Value = true;
            HeadYawLeftDegrees = HeadYawRightDegrees = new AxisSettings(90f, 180f);
            HeadPitchDownDegrees = HeadPitchUpDegrees = new AxisSettings(60f, 90f);
            HeadRollLeftDegrees = HeadRollRightDegrees = new AxisSettings(30f, 90f);
            HeadXLeftMm = HeadXRightMm = HeadYDownMm = HeadYUpMm = new AxisSettings(150f, 300f);
            HeadZBackMm = HeadZForwardMm = new AxisSettings(100f, 300f);
        }
    }

    public class TrackerInfo
    {
        public CapabilityFlags Capabilities { get; internal set; }
        public bool IsAttached { get; internal set; }
        public string ModelName { get; internal set; }
        public string SerialNumber { get; internal set; }
    }

    public struct TuningValue
    {
        public string Name;
        public float MinValue;
        public float MaxValue;
        public float CurrentValue;
    }

    public static class TobiiGameIntegrationApi
    {
        private static readonly object Sync = new object();
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static readonly List<TuningValue> TuningValues = new List<TuningValue>
        {
            new TuningValue { Name = "HeadPoseSmoothing", MinValue = 0f, MaxValue = 1f, CurrentValue = 0.5f },
        };

        private static string _path;
        private static DateTime _stamp;
        private static float[][] _samples = new float[0][];
        private static int _next;
        private static float[] _sample;
        private static IntPtr _trackedWindow;
        private static bool _paused;
        private static bool _pausedReCentered;
        private static Transformation _transformation;
        private static float[] _defaultHead = new float[6];
        private static ExtendedViewSettings _settings = new ExtendedViewSettings(true);
        private static List<TrackerInfo> _trackerInfos = new List<TrackerInfo>();

        public static void TrackWindow(IntPtr windowHandle)
        {
            lock (Sync) _trackedWindow = windowHandle;
        }

        public static void StopTracking()
        {
            lock (Sync) _trackedWindow = IntPtr.Zero;
        }

        public static bool ExtendedViewIsPaused()
        {
            lock (Sync) return _paused;
        }

        public static void ExtendedViewPause(bool reCenter, float transitionDuration)
        {
            lock (Sync)
            {
                _paused = true;
                _pausedReCentered = reCenter;
            }
        }

        public static void ExtendedViewUnPause(float transitionDuration)
        {
            lock (Sync) _paused = false;
        }

        /// <summary>
        /// Takes the next sample of the stand-in file and computes the extended-view transformation from it.
        /// </summary>
        public static void Update()
        {
            lock (Sync)
            {
                var samples = ReadSamples();
                _sample = samples.Length == 0 ? null : samples[Math.Min(_next++, samples.Length - 1)];
                if (_paused)
                {
                    if (_pausedReCentered)
                        _transformation = default(Transformation);
                    return;
                }

                _transformation = Transform();
            }
        }

        public static bool TryGetLatestGazePoint(out GazePoint gazePoint)
        {
            lock (Sync)
            {
                gazePoint = default(GazePoint);
                if (_sample == null)
                    return false;
                gazePoint = new GazePoint { X = _sample[0] * 2f - 1f, Y = _sample[1] * 2f - 1f, TimeStampMicroSeconds = Micros() };
                return true;
            }
        }

        public static bool TryGetLatestHeadPose(out HeadPose headPose)
        {
            lock (Sync)
            {
                headPose = default(HeadPose);
                if (_sample == null || _sample.Length < 5)
                    return false;
                var h = Head();
                headPose = new HeadPose
                {
                    Rotation = new Rotation { Yaw = h[0], Pitch = h[1], Roll = h[2] },
                    Position = new Position { X = h[3], Y = h[4], Z = h[5] },
                    TimeStampMicroSeconds = Micros(),
                };
                return true;
            }
        }

        public static Transformation GetExtendedViewTransformation()
        {
            lock (Sync) return _transformation;
        }

        public static void UpdateTrackerInfos()
        {
            lock (Sync)
            {
                ReadSamples();
                _trackerInfos = _path == null
                    ? new List<TrackerInfo>()
                    : new List<TrackerInfo>
                    {
                        new TrackerInfo
                        {
                            Capabilities = CapabilityFlags.Presence | CapabilityFlags.Head | CapabilityFlags.Gaze,
                            IsAttached = true,
                            ModelName = "STANDIN",
                            SerialNumber = "STANDIN-0001",
                        },
                    };
            }
        }

        public static List<TrackerInfo> GetTrackerInfos()
        {
            lock (Sync)
            {
                UpdateTrackerInfos();
                return _trackerInfos.ToList();
            }
        }

        public static TrackerInfo GetTrackerInfo()
        {
            return GetTrackerInfos().FirstOrDefault();
        }

        public static bool IsTrackerConnected()
        {
            return GetTrackerInfos().Count > 0;
        }

        public static bool IsTrackerEnabled()
        {
            return IsTrackerConnected();
        }

        public static void Shutdown()
        {
            lock (Sync)
            {
                _trackedWindow = IntPtr.Zero;
                _paused = false;
                _transformation = default(Transformation);
            }
        }

        /// <summary>
        /// The current head pose becomes the centre of the extended view.
        /// </summary>
        public static void ResetExtendedViewDefaultHeadPose()
        {
            lock (Sync)
            {
                if (_sample != null && _sample.Length >= 5)
                    _defaultHead = Head();
            }
        }

        public static void UpdateExtendedViewSettings(ExtendedViewSettings extendedViewSettings)
        {
            lock (Sync) _settings = extendedViewSettings;
        }

        /// <summary>
        /// Fills the buffer with the axis curve from 0 to the limit (x and y normalised to 0..1 of the limit).
        /// </summary>
        public static int PlotCurvePoints(Vector2[] allocatedPointsBuf, AxisSettings sensitivitySettings)
        {
            var count = allocatedPointsBuf.Length;
            for (var i = 0; i < count; i++)
            {
                var x = count == 1 ? 0f : i / (float)(count - 1);
                allocatedPointsBuf[i] = new Vector2(x, Curve(x, sensitivitySettings));
            }

            return count;
        }

        public static List<TuningValue> GetTuningValues()
        {
            lock (Sync) return TuningValues.ToList();
        }

        public static void SetTuningValue(string name, float value)
        {
            lock (Sync)
            {
                var index = TuningValues.FindIndex(t => t.Name == name);
                if (index < 0)
                    return;
                var tuningValue = TuningValues[index];
                tuningValue.CurrentValue = Math.Max(tuningValue.MinValue, Math.Min(tuningValue.MaxValue, value));
                TuningValues[index] = tuningValue;
            }
        }

        private static Transformation Transform()
        {
            if (_sample == null)
                return default(Transformation);

            var s = _settings;
            var gazeX = _sample[0] * 2f - 1f;
            var gazeY = _sample[1] * 2f - 1f;
            var head = Head();
            var d = Enumerable.Range(0, 6).Select(i => head[i] - _defaultHead[i]).ToArray();
            var headOn = s.HeadTrackingEnabled.Value && _sample.Length >= 5;
            var positionOn = headOn && s.HeadPositionEnabled.Value;
            return new Transformation
            {
                Rotation = new Rotation
                {
                    Yaw = gazeX * s.GazeYawLimitDegrees.Value + (headOn ? Axis(d[0], s.HeadYawLeftDegrees, s.HeadYawRightDegrees) : 0f),
                    Pitch = gazeY * (gazeY >= 0 ? s.GazePitchUpLimitDegrees.Value : s.GazePitchDownLimitDegrees.Value)
                            + (headOn ? Axis(d[1], s.HeadPitchDownDegrees, s.HeadPitchUpDegrees) : 0f),
                    Roll = headOn && s.HeadRotationRollEnabled.Value ? Axis(d[2], s.HeadRollLeftDegrees, s.HeadRollRightDegrees) : 0f,
                },
                Position = new Position
                {
                    X = positionOn ? Axis(d[3], s.HeadXLeftMm, s.HeadXRightMm) : 0f,
                    Y = positionOn ? Axis(d[4], s.HeadYDownMm, s.HeadYUpMm) : 0f,
                    Z = positionOn ? Axis(d[5], s.HeadZBackMm, s.HeadZForwardMm) : 0f,
                },
            };
        }

        private static float Axis(float value, AxisSettings negative, AxisSettings positive)
        {
            var axis = value < 0 ? negative : positive;
            var limit = Math.Abs(axis.Limit.Value);
            if (limit <= 0f)
                return 0f;
            var normalised = Math.Min(1f, Math.Abs(value) * axis.SensitivityScaling.Value / limit);
            return Math.Sign(value) * Curve(normalised, axis) * limit;
        }

        /// <summary>
        /// 0 inside the dead zone, then an S-curve through the mid point, steeper with the strength.
        /// </summary>
        private static float Curve(float x, AxisSettings axis)
        {
            var deadZone = Math.Max(0f, Math.Min(0.99f, axis.DeadZoneNorm.Value));
            if (x <= deadZone)
                return 0f;
            var t = (x - deadZone) / (1f - deadZone);
            var mid = Math.Max(0.01f, Math.Min(0.99f, axis.SCurveMidPointNorm.Value));
            var power = 1f + Math.Max(0f, axis.SCurveStrengthNorm.Value);
            return t < mid
                ? mid * (float)Math.Pow(t / mid, power)
                : 1f - (1f - mid) * (float)Math.Pow((1f - t) / (1f - mid), power);
        }

        private static float[] Head()
        {
            var head = new float[6];
            for (var i = 0; i < 6 && i + 2 < _sample.Length; i++)
                head[i] = _sample[i + 2];
            return head;
        }

        private static long Micros() => Clock.ElapsedTicks * 1000000L / Stopwatch.Frequency;

        private static float[][] ReadSamples()
        {
            var path = Environment.GetEnvironmentVariable("EYETRACKER_STANDIN");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                _path = null;
                _samples = new float[0][];
                return _samples;
            }

            var stamp = File.GetLastWriteTimeUtc(path);
            if (path != _path || stamp != _stamp)
            {
                _path = path;
                _stamp = stamp;
                _next = 0;
                _samples = File.ReadAllLines(path)
                    .Select(l => l.Split('#')[0].Split(new[] { ' ', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                    .Where(p => p.Length >= 2)
                    .Select(p => p.Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray())
                    .ToArray();
            }

            return _samples;
        }
    }
}
