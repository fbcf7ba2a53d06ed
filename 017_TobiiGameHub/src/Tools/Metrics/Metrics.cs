/*
 * Runs at startup and starts every publisher with itself as the handler. It then passes each
 * published event on to all injected handlers, in order.
 */
using System.Collections.Generic;
using System.Linq;
using Tobii.GameHub.Core;
using Tobii.GameHub.Core.FeatureToggles.Toggles;

namespace Tobii.GameHub.Tools.Metrics
{
    public class Metrics : IRunAtStartup, IMetricHandler
    {
        private readonly List<IMetricPublisher> _publishers;
        private readonly IEnumerable<IMetricHandler> _handlers;
        private readonly UseMetricFeatureToggle _featureToggle;

        public Metrics(IEnumerable<IMetricPublisher> publishers, IEnumerable<IMetricHandler> handlers, UseMetricFeatureToggle featureToggle = null)
        {
            _publishers = publishers.ToList();
            _handlers = handlers;
            _featureToggle = featureToggle;
        }

        public void Handle(MetricApplicationEvent metricApplicationEvent)
        {
            // The handler sequence is copied to a list on each event; an exception from one
            // handler stops the remaining handlers from seeing that event.
            _handlers.ToList()
                .ForEach(handler => handler.Handle(metricApplicationEvent));
        }

        public void Run()
        {
            _publishers.ForEach(p => p.Start(this));
        }
    }
}
