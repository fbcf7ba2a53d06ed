/*
 * Records metric events as statistics when the method name is on the whitelist or, if a metric
 * toggle was supplied, when that toggle is enabled.
 */
using Tobii.GameHub.Core.FeatureToggles.Toggles;
using Tobii.GameHub.Next.Infrastructure.Statistics;

namespace Tobii.GameHub.Tools.Metrics
{
    public class MetricsStatisticsHandler : IMetricHandler
    {
        public const string MetricPrefix = "metric";
        private readonly UseMetricFeatureToggle _featureToggle;
        private readonly IStatisticsRecorder _statistics;
        private readonly IMetricsStatisticsHandlerWhitelist _whitelist;

        public MetricsStatisticsHandler(IStatisticsRecorder statistics, IMetricsStatisticsHandlerWhitelist whitelist, UseMetricFeatureToggle featureToggle = null)
        {
            _statistics = statistics;
            _whitelist = whitelist;
            _featureToggle = featureToggle;
        }
        
        public void Handle(MetricApplicationEvent metricApplicationEvent)
        {
            // Without a toggle, only whitelisted method names get through.
            if (_whitelist.WhiteListedMethodNames.Contains(metricApplicationEvent.MethodName) || _featureToggle?.Enabled == true)
            {
                var methodPostFix = string.IsNullOrEmpty(metricApplicationEvent.MethodName) ? string.Empty : metricApplicationEvent.MethodName;
                
                // Unlike the log handler, this one always writes the underscore before the method
                // part: SaveClick, Settings and Apply give metric.SaveClick_Settings_Apply, and no
                // method name gives metric.SaveClick_Settings_.
                _statistics.Record($"{MetricPrefix}.{metricApplicationEvent.EventDescription}_{metricApplicationEvent.TargetDescription}_{methodPostFix}", metricApplicationEvent.Parameters ?? new object[]{});
            }
        }
    }
}
