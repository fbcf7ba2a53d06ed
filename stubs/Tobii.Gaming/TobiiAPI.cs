// Stand-in for the eye-tracker game SDK (namespace Tobii.Gaming) as the plug-in calls it. A tracker is connected
// when the environment variable EYETRACKER_STANDIN names a file; each line of it is one sample:
//   gazeX gazeY [yaw pitch roll [x y z]]
// gaze in viewport units (0..1, origin bottom left), head rotation in degrees, head position in millimetres.
// Frame N of the game reads line N (the last line holds); '#' starts a comment. The file is read again when it changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Tobii.Gaming
{
    public static class TobiiAPI
    {
        private static string _path;
        private static DateTime _stamp;
        private static long _length;
        private static float[][] _samples = new float[0][];

        public static GazePoint GetGazePoint()
        {
            var s = Sample();
            if (s == null) return new GazePoint();
            var viewport = new Vector2(s[0], s[1]);
            return new GazePoint(viewport, new Vector2(viewport.x * Screen.width, viewport.y * Screen.height), Time.unscaledTime);
        }

        public static HeadPose GetHeadPose()
        {
            var s = Sample();
            if (s == null) return new HeadPose();
            return new HeadPose(new Vector3(At(s, 5), At(s, 6), At(s, 7)), Quaternion.Euler(At(s, 3), At(s, 2), At(s, 4)));
        }

        public static DisplayInfo GetDisplayInfo() =>
            Sample() == null ? new DisplayInfo() : new DisplayInfo(530, 300);

        private static float At(float[] s, int i) => i < s.Length ? s[i] : 0;

        private static float[] Sample()
        {
            var path = Environment.GetEnvironmentVariable("EYETRACKER_STANDIN");
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            var info = new FileInfo(path);
            if (path != _path || info.LastWriteTimeUtc != _stamp || info.Length != _length)
            {
                _path = path;
                _stamp = info.LastWriteTimeUtc;
                _length = info.Length;
                _samples = File.ReadAllLines(path)
                    .Select(l => l.Split('#')[0].Split(new[] { ' ', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                    .Where(p => p.Length >= 2)
                    .Select(p => p.Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray())
                    .ToArray();
            }
            if (_samples.Length == 0) return null;
            return _samples[Math.Min(Math.Max(Time.frameCount - 1, 0), _samples.Length - 1)];
        }
    }

    public struct GazePoint
    {
        public GazePoint(Vector2 viewport, Vector2 screen, float timestamp)
        {
            Viewport = viewport;
            Screen = screen;
            Timestamp = timestamp;
            IsValid = true;
        }

        public bool IsValid { get; }
        public Vector2 Viewport { get; }
        public Vector2 Screen { get; }

        /// <summary>Unscaled game time of the sample.</summary>
        public float Timestamp { get; }

        public bool IsRecent(float maxAge = 0.5f) => IsValid && Time.unscaledTime - Timestamp <= maxAge;
    }

    public struct HeadPose
    {
        public HeadPose(Vector3 position, Quaternion rotation)
        {
            Position = position;
            Rotation = rotation;
            IsValid = true;
        }

        public bool IsValid { get; }
        public Vector3 Position { get; }
        public Quaternion Rotation { get; }
    }

    public struct DisplayInfo
    {
        public DisplayInfo(float widthMm, float heightMm)
        {
            DisplayWidthMm = widthMm;
            DisplayHeightMm = heightMm;
        }

        public float DisplayWidthMm { get; }
        public float DisplayHeightMm { get; }
    }

    public struct GameViewInfo
    {
    }
}

namespace Tobii.Gaming.Extended
{
    public interface IStateValue<T>
    {
    }
}

namespace Tobii.G2OM
{
    /// <summary>The gaze-to-object mapping's result; the plug-in's files only name its namespace.</summary>
    public struct FocusedCandidate
    {
    }
}
