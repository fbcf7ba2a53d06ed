/*
 * Receives each metric application event for handling.
 */
namespace Tobii.GameHub.Tools.Metrics
{
    public interface IMetricHandler
    {
        void Handle(MetricApplicationEvent metricApplicationEvent);
    }
}
