/*
 * Forwards every metric event to a Caliburn.Micro event aggregator, which publishes it
 * synchronously so subscribers run before Handle returns.
 */
using Caliburn.Micro;

namespace Tobii.GameHub.Tools.Metrics
{
    public class MetricEventAggregatorHandler : IMetricHandler
    {
        private readonly IEventAggregator _eventAggregator;

        public MetricEventAggregatorHandler(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public void Handle(MetricApplicationEvent metricApplicationEvent)
        {
            _eventAggregator.PublishOnCurrentThread(metricApplicationEvent);
        }
    }
}
