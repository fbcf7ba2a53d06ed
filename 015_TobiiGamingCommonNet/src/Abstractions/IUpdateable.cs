/*
 * Contract for pushing a new value into an object and reading when it last updated.
 */
using System;

namespace Tobii.Gaming.Common.Net.Abstractions
{
    public interface IUpdateable<in T>
    {
        DateTime? TimeOfLastUpdate { get; }

        void Update(T newValue);
    }
}
