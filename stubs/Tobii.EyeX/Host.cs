// Stand-in for the eye-tracking engine's host (Tobii.EyeX: Host, its Context, EngineStateObserver<T>,
// EngineStateValue<T>) and the device status enum (Tobii.EyeX.Framework), written from 021's calls.
// A tracker counts as connected while the environment variable EYETRACKER_STANDIN names a file with at least
// one sample line ("gazeX gazeY [yaw pitch roll [x y z]]", '#' starts a comment); unset, no tracker is connected.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Tobii.EyeX.Framework;

namespace Tobii.EyeX
{
    /// <summary>The connection to the engine; observers read the engine's states through it.</summary>
    public class Host
    {
        public Host()
        {
            Context = new Context();
        }

        public Context Context { get; }

        public void InitializeWpfAgent()
        {
        }
    }

    public class Context
    {
        /// <summary>The engine state at the given path; only "eyeTracking.state" is known.</summary>
        internal object GetState(string statePath)
        {
            if (statePath != "eyeTracking.state")
            {
                return null;
            }

            return HasSample() ? EyeTrackingDeviceStatus.Tracking : EyeTrackingDeviceStatus.NotConnected;
        }

        private static bool HasSample()
        {
            var path = Environment.GetEnvironmentVariable("EYETRACKER_STANDIN");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return false;
            }

            try
            {
                return File.ReadAllLines(path)
                    .Select(l => l.Split('#')[0].Split(new[] { ' ', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                    .Any(p => p.Length >= 2 && p.All(v => float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out _)));
            }
            catch (IOException)
            {
                return false;
            }
        }
    }

    public class EngineStateValue<T> : EventArgs
    {
        public EngineStateValue(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    /// <summary>
    /// Raises Changed with the current value when a handler is added, then whenever the value changes
    /// (checked once a second).
    /// </summary>
    public class EngineStateObserver<T>
    {
        private readonly Context _context;
        private readonly string _statePath;
        private readonly Timer _timer;
        private EventHandler<EngineStateValue<T>> _changed;
        private T _last;

        public EngineStateObserver(Context context, string statePath)
        {
            _context = context;
            _statePath = statePath;
            _last = Read();
            _timer = new Timer(_ => Poll(), null, 1000, 1000);
        }

        public event EventHandler<EngineStateValue<T>> Changed
        {
            add
            {
                _changed += value;
                value(this, new EngineStateValue<T>(_last));
            }
            remove { _changed -= value; }
        }

        private T Read()
        {
            var state = _context.GetState(_statePath);
            return state is T value ? value : default(T);
        }

        private void Poll()
        {
            var current = Read();
            if (Equals(current, _last))
            {
                return;
            }

            _last = current;
            _changed?.Invoke(this, new EngineStateValue<T>(current));
        }
    }
}

namespace Tobii.EyeX.Framework
{
    public enum EyeTrackingDeviceStatus
    {
        Tracking,
        Configuring,
        NotConnected,
        AccessDisallowed,
        DeviceFailure
    }
}
