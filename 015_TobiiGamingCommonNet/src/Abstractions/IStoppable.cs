/*
 * Contract for stopping an object and reading when it stopped.
 */
using System;

namespace Tobii.Gaming.Common.Net.Abstractions
{
    public interface IStoppable
    {
        DateTime? TimeOfStop { get; }

        void Stop();
    }
}
