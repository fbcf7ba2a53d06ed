/*
 * Contract for refreshing an object and reading when it last refreshed.
 */
using System;

namespace Tobii.Gaming.Common.Net.Abstractions
{
    public interface IRefreshable
    {
        DateTime? TimeOfLastRefresh { get; }

        void Refresh();
    }
}
