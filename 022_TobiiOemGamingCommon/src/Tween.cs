/*
 * Gives an eased value moving from one number to another over a fixed time, measured by a
 * stopwatch that Start restarts. Each read of Value or IsRunning first recomputes the elapsed
 * fraction of the duration and stops the tween once that fraction reaches 1. The fraction is
 * passed through the easing function, clamped to 0..1 and scaled onto the from–to range.
 */
using System;
using System.Diagnostics;
using Tobii.Oem.Gaming.Common.TweenFunctions;

namespace Tobii.Oem.Gaming.Common
{
    public class Tween
    {
        private readonly double _from;
        private readonly double _to;
        private readonly TimeSpan _duration;
        private readonly Func<double, double> _function;
        private readonly TweenFadeMode _fadeMode;

        private readonly Stopwatch _stopwatch;
        private readonly double _scale;

        private double _normalizedTime;
        private bool _isRunning;

        public Tween(double from, double to, TimeSpan duration, IDoubleTweenFunction doubleTweenFunction, TweenFadeMode fadeMode) : this(from, to, duration, doubleTweenFunction.GetTweenValue, fadeMode)
        {
        }

        public Tween(double from, double to, TimeSpan duration, Func<double, double> function, TweenFadeMode fadeMode)
        {
            _from = from;
            _to = to;
            _scale = _to - _from;
            _duration = duration;
            _function = function;
            _fadeMode = fadeMode;

            _stopwatch = new Stopwatch();
        }

        public bool IsRunning
        {
            get
            {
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
            // Before Start the elapsed time is zero, so Value is the start value, while a zero
            // duration goes straight to the end value.
            if (_stopwatch.Elapsed < _duration)
            {
                _normalizedTime = _stopwatch.ElapsedMilliseconds / _duration.TotalMilliseconds;
            }
            else
            {
                _normalizedTime = 1;
                _stopwatch.Stop();
                _isRunning = false;
            }
        }

        private double GetNormalizedValue()
        {
            if (_fadeMode == TweenFadeMode.End)
            {
                // End mode mirrors the curve. From 10 to 20 at halfway with f(x)=x², it gives
                // 1−0.25=0.75, so 17.5, where start mode gives 12.5.
                return 1 - CapedFunction(0, 1, 1 - _normalizedTime);
            }

            return CapedFunction(0, 1, _normalizedTime);
        }

        private double CapedFunction(double lowerCap, double upperCap, double functionInput)
        {
            // Clamping keeps overshooting functions from leaving the from–to range.
            return Math.Min(Math.Max(_function(functionInput), lowerCap), upperCap);
        }
    }
}
