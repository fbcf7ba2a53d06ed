/*
 * Interpolates from a start value to an end value over a duration, shaping progress with an easing
 * function. Start restarts a stopwatch. Each read of Value or IsRunning recomputes normalized time
 * from elapsed time, and once the duration has passed it pins time at 1, stops the stopwatch and
 * clears the running flag. The eased progress is clamped to [0, 1] before scaling, so Value stays
 * between from and to.
 */
using System;
using System.Diagnostics;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.Gaming.Common.Net.Extensions;

namespace Tobii.Gaming.Common.Net
{
    /// <summary>
    /// Implement simple tweening concept
    /// </summary>
    public class Tween
    {
        private readonly double _from;
        private readonly double _to;
        private readonly TimeSpan _duration;
        private readonly Func<double, double> _function;
        private readonly Stopwatch _stopwatch;
        private readonly double _scale;
        private double _normalizedTime;
        private bool _isRunning;

        public Tween(double from, double to, TimeSpan duration, ITransform<double, double> tweenTransform) : this(from, to, duration, tweenTransform.Transform) { }

        public Tween(double from, double to, TimeSpan duration, Func<double, double> function)
        {
            _from = from;
            _to = to;
            // A signed span: from 10 to 4 gives -6, so an eased progress of 0.5 yields a Value of
            // 7.
            _scale = _to - _from;
            _duration = duration;
            _function = function;
            _stopwatch = new Stopwatch();
        }

        public bool IsRunning
        {
            get
            {
                // Refreshing here lets the flag turn false once time runs out, with no separate
                // update call.
                Refresh();
                return _isRunning;
            }
        }

        public double Value
        {
            get
            {
                Refresh();
                return _from + _scale * GetNormalizedValue();
            }
        }

        public void Start()
        {
            _stopwatch.Restart();
            _isRunning = true;
        }

        private void Refresh()
        {
            if (_stopwatch.Elapsed < _duration)
            {
                // ElapsedMilliseconds counts whole milliseconds, so 250 ms into a 1 s tween gives
                // 0.25.
                _normalizedTime = _stopwatch.ElapsedMilliseconds / _duration.TotalMilliseconds;
            }
            else
            {
                // A zero duration lands here on the first read, so Value jumps straight to the
                // eased end.
                _normalizedTime = 1;
                _stopwatch.Stop();
                _isRunning = false;
            }
        }

        private double GetNormalizedValue()
        {
            // Clamping keeps any function output outside [0, 1] from pushing Value past from or
            // to.
            return _function.Invoke(_normalizedTime).Clamp(0.0, 1.0);
        }
    }
}
