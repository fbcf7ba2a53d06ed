/*
 * Starts metric publishing, delivering events to the given handler.
 */
namespace Tobii.GameHub.Tools.Metrics
{
    public interface IMetricPublisher
    {
        void Start(IMetricHandler metricHandler);
    }
}
