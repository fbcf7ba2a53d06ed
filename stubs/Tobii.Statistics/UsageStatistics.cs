// Stands in for the usage-statistics library (Tobii.Statistics: UsageStatistics, tstats_result_t). Plain stand-in:
// while statistics are allowed, each event is appended as a line "time<TAB>key<TAB>arguments<TAB>trackerId" to the
// local file GetFullDbPath names (in the given folder, else the temp folder); Upload sends nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Tobii.Statistics
{
    public enum tstats_result_t
    {
        TSTATS_OK,
        TSTATS_NOT_ALLOWED,
        TSTATS_ERROR,
    }

    public class UsageStatistics : IDisposable
    {
        private readonly object _sync = new object();
        private bool _allowStatistics;
        private string _trackerId = "";

        public UsageStatistics(string appName, string appVersion, bool useDatabase, string databaseFolder)
        {
            GetFullDbPath = Path.Combine(string.IsNullOrEmpty(databaseFolder) ? Path.GetTempPath() : databaseFolder,
                $"{appName}-{appVersion}.statistics.txt");
        }

        public string GetFullDbPath { get; }

        public tstats_result_t RecordEvent(string key, string arguments) => RecordTimeEvent(DateTimeOffset.Now, key, arguments);

        public tstats_result_t RecordEvent(string key, IEnumerable<object> arguments) => RecordTimeEvent(DateTimeOffset.Now, key, arguments);

        public tstats_result_t RecordTimeEvent(DateTimeOffset eventTime, string key, IEnumerable<object> arguments) =>
            RecordTimeEvent(eventTime, key, string.Join(",", (arguments ?? Enumerable.Empty<object>()).Select(a => Convert.ToString(a, CultureInfo.InvariantCulture))));

        public tstats_result_t RecordTimeEvent(DateTimeOffset eventTime, string key, string arguments)
        {
            lock (_sync)
            {
                if (!_allowStatistics)
                    return tstats_result_t.TSTATS_NOT_ALLOWED;
                try
                {
                    File.AppendAllText(GetFullDbPath, $"{eventTime:O}\t{key}\t{arguments}\t{_trackerId}{Environment.NewLine}");
                    return tstats_result_t.TSTATS_OK;
                }
                catch (IOException)
                {
                    return tstats_result_t.TSTATS_ERROR;
                }
            }
        }

        public tstats_result_t Upload() => _allowStatistics ? tstats_result_t.TSTATS_OK : tstats_result_t.TSTATS_NOT_ALLOWED;

        public tstats_result_t SetAllowStatistics(bool allowStatistics, string apiKey)
        {
            _allowStatistics = allowStatistics;
            return tstats_result_t.TSTATS_OK;
        }

        public bool GetAllowStatistics() => _allowStatistics;

        public tstats_result_t SetTrackerId(string id)
        {
            _trackerId = id ?? "";
            return tstats_result_t.TSTATS_OK;
        }

        public void Dispose()
        {
        }
    }
}
