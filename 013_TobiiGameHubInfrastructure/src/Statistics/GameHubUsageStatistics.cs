/*
 * Adapts the statistics library's UsageStatistics to the IUsageStatistics interface under a fixed
 * app name. The constructor creates one UsageStatistics instance tagged with the installed
 * version. Every other member forwards to that instance and returns its result codes unchanged,
 * and Dispose disposes it.
 */
using System;
using System.Collections.Generic;
using Tobii.Gaming.Squirrel.Net;
using Tobii.Statistics;

namespace Tobii.GameHub.Infrastructure.Statistics
{
    public class GameHubUsageStatistics : IUsageStatistics
    {
        private const string AppName = "TobiiGameHub";
        private readonly UsageStatistics _usageStatistics;

        public GameHubUsageStatistics(IInstallationApi installationApi)
        {
            // A null CurrentlyInstalledVersion gives the version tag "LocalBuild"; otherwise the
            // version's ToString() is used.
            var appVersion = installationApi.CurrentlyInstalledVersion?.ToString() ?? "LocalBuild";
            _usageStatistics = new UsageStatistics(AppName, appVersion, true, "");
        }

        public void Dispose()
        {
            _usageStatistics.Dispose();
        }

        /// <summary>
        /// The DateTimeOffset overloads pass an explicit event time, while the RecordEvent
        /// overloads take no time and leave timing to UsageStatistics.
        /// </summary>
        public tstats_result_t RecordTimeEvent(DateTimeOffset eventTime, string key, string arguments)
        {
            return _usageStatistics.RecordTimeEvent(eventTime, key, arguments);
        }

        public tstats_result_t RecordTimeEvent(DateTimeOffset eventTime, string key, IEnumerable<object> arguments)
        {
            return _usageStatistics.RecordTimeEvent(eventTime, key, arguments);
        }

        public tstats_result_t RecordEvent(string key, string arguments)
        {
            return _usageStatistics.RecordEvent(key, arguments);
        }

        public tstats_result_t RecordEvent(string key, IEnumerable<object> arguments)
        {
            return _usageStatistics.RecordEvent(key, arguments);
        }

        public tstats_result_t Upload()
        {
            return _usageStatistics.Upload();
        }

        public tstats_result_t SetAllowStatistics(bool allowStatistics, string apiKey)
        {
            return _usageStatistics.SetAllowStatistics(allowStatistics, apiKey);
        }

        public bool GetAllowStatistics()
        {
            return _usageStatistics.GetAllowStatistics();
        }

        public tstats_result_t SetTrackerId(string id)
        {
            return _usageStatistics.SetTrackerId(id);
        }

        /// <summary>
        /// Exposes the wrapped instance's database path as it is.
        /// </summary>
        public string GetFullDbPath => _usageStatistics.GetFullDbPath;
    }
}
