namespace Tobii.Oem.Gaming.Common.Statistics
{
    public interface IUsageStatisticsRecorder
    {
        /// <summary>
        /// params lets callers pass any number of values inline, including none.
        /// </summary>
        void Record(string id, params object[] arguments);
    }
}
