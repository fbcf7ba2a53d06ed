/*
 * Takes a metric application event; same shape as IMetricHandler.
 */
namespace Tobii.GameHub.Tools.Metrics
{
    public interface IPublishToMetric
    {
        void Handle(MetricApplicationEvent metricApplicationEvent);
    }
}
