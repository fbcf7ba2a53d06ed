using System;
using System.Collections.Generic;
using Tobii.Statistics;

namespace Tobii.GameHub.Infrastructure.Statistics
{
    public interface IUsageStatistics : IDisposable
    {
        /// <summary>
        /// Time events carry an explicit timestamp; the RecordEvent overloads take none.
        /// </summary>
        tstats_result_t RecordTimeEvent(DateTimeOffset eventTime, string key, string arguments);
        tstats_result_t RecordTimeEvent(DateTimeOffset eventTime, string key, IEnumerable<object> arguments);
        /// <summary>
        /// Arguments come either as one string or as a sequence of objects.
        /// </summary>
        tstats_result_t RecordEvent(string key, string arguments);
        tstats_result_t RecordEvent(string key, IEnumerable<object> arguments);
        tstats_result_t Upload();
        tstats_result_t SetAllowStatistics(bool allowStatistics, string apiKey);
        bool GetAllowStatistics();
        tstats_result_t SetTrackerId(string id);
        string GetFullDbPath { get; }
    }
}
