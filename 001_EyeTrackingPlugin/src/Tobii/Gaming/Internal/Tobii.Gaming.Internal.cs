/*
 * Timestamped samples, and providers that give the latest sample or the samples since a given one.
 */
using System.Collections.Generic;

namespace Tobii.Gaming.Internal
{
    internal interface ITimestamped
    {
        bool IsValid { get; }
        float Timestamp { get; }
        long PreciseTimestamp { get; }
    }

    internal interface IDataProvider<T> where T : ITimestamped
    {
        IEnumerable<T> GetDataPointsSince(ITimestamped dataPoint);
        T Last { get; }
    }
}
