/*
 * Statistics recorder that discards every Record call and its arguments.
 */
using Tobii.Oem.Gaming.Common.Statistics;

namespace Tobii.Oem.Gaming.GameHub.Tests.Helpers
{
    public class StatisticsRecorderStub : IUsageStatisticsRecorder
    {
        public void Record(string id, params object[] arguments)
        {
            
        }
    }
}
