/*
 * Gives the app a narrow recording and setup surface over an IUsageStatistics instance. Record
 * logs events, EnableStatistics and SetTrackerId configure the instance, and Upload requests
 * sending. Result codes from the underlying calls are discarded.
 */
using Tobii.GameHub.Core.Statistics;
using Tobii.GameHub.Next.Infrastructure.Statistics;
using Tobii.Gaming.Common.Net;
using Tobii.Statistics;

namespace Tobii.GameHub.Infrastructure.Statistics
{
    public class StatisticsRecorder : DisposableBase, IStatisticsRecorder, IStatisticsSetup
    {
        private readonly IUsageStatistics _usageStatistics;

        public StatisticsRecorder(IUsageStatistics usageStatistics)
        {
            _usageStatistics = usageStatistics;
        }

        public void Record(string key, params object[] arguments)
        {
            _usageStatistics.RecordEvent(key, arguments);
        }

        public void EnableStatistics(bool enable)
        {
            // The same fixed API key string is passed on every enable or disable.
            _usageStatistics.SetAllowStatistics(enable, "YOUR_STATISTICS_API_KEY");
        }

        public void SetTrackerId(string trackerSerialNum)
        {
            _usageStatistics.SetTrackerId(trackerSerialNum);
        }

        public void Upload()
        {
            _usageStatistics.Upload();
        }
        
        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();
            // Disposal ends with one final upload request for events recorded since the previous
            // upload.
            _usageStatistics.Upload();
        }
    }
}
