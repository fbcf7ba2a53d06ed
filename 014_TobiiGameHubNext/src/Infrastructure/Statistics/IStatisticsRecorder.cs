/*
 * Records a statistics event under a key with any number of extra arguments.
 */
namespace Tobii.GameHub.Next.Infrastructure.Statistics
{
    public interface IStatisticsRecorder
    {
        void Record(string key, params object[] arguments);
    }
}
