/*
 * Base class for metric sources. Start stores the handler and then calls the protected hook, where
 * subclasses subscribe to UI events; Publish silently drops events until then.
 */
namespace Tobii.GameHub.Tools.Metrics
{
    public class MetricPublisher : IMetricPublisher
    {
        private IMetricHandler _metricHandler;

        public void Publish(MetricApplicationEvent metricApplicationEvent)
        {
            _metricHandler?.Handle(metricApplicationEvent);
        }

        public void Start(IMetricHandler metricHandler)
        {
            _metricHandler = metricHandler;
            Start();
        }

        protected virtual void Start()
        {
        }
    }
}
