/*
 * Contract for pausing an object and reading its pause state and time.
 */
using System;

namespace Tobii.Gaming.Common.Net.Abstractions
{
    public interface IPauseable
    {
        DateTime? TimeOfLastPause { get; }

        bool IsPaused { get; }

        void Pause();
    }
}
