/*
 * Contract for starting an object and reading when it started.
 */
using System;

namespace Tobii.Gaming.Common.Net.Abstractions
{
    public interface IStartable
    {
        DateTime? TimeOfStart { get; }

        void Start();
    }
}
