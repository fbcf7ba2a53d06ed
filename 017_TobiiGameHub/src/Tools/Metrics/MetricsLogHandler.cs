/*
 * Writes each metric event to the logger as an info line, but only while the console-logging
 * toggle is enabled.
 */
using Tobii.GameHub.Core.FeatureToggles.Toggles;
using Tobii.Gaming.Common.Net.Abstractions;

namespace Tobii.GameHub.Tools.Metrics
{
    public class MetricsLogHandler : IMetricHandler
    {
        public const string MetricPrefix = "metric";
        private readonly LogMetricsToConsoleFeatureToggle _logMetricsToConsoleFeatureToggle;
        private readonly ILogger _logger;

        public MetricsLogHandler(LogMetricsToConsoleFeatureToggle logMetricsToConsoleFeatureToggle, ILogger logger)
        {
            _logMetricsToConsoleFeatureToggle = logMetricsToConsoleFeatureToggle;
            _logger = logger;
        }

        public void Handle(MetricApplicationEvent metricApplicationEvent)
        {
            if (_logMetricsToConsoleFeatureToggle.Enabled == true)
            {
                var methodPostFix = string.IsNullOrEmpty(metricApplicationEvent.MethodName) ? string.Empty : "_" + metricApplicationEvent.MethodName;
                // For example, EventDescription SaveClick, TargetDescription Settings and
                // MethodName Apply give metric.SaveClick_Settings_Apply; with no method name, the
                // last part and its underscore are left out.
                var key = $"{MetricPrefix}.{metricApplicationEvent.EventDescription}_{metricApplicationEvent.TargetDescription}{methodPostFix}";
                // Missing parameters become an empty array, so the message always has a value to
                // interpolate.
                var parameters = metricApplicationEvent.Parameters ?? new object[] { };
                var message = $"Key: '{key}', Parameters: '{parameters}'";

                _logger.Write(LogEntrySeverity.Info, message);
            }
        }
    }
}
