/*
 * Fixed list of method names whose events the statistics handler records even when the metric
 * toggle is off.
 */
using System.Collections.Generic;

namespace Tobii.GameHub.Tools.Metrics
{
    public class MetricsStatisticsHandlerWhitelist : IMetricsStatisticsHandlerWhitelist
    {
        public List<string> WhiteListedMethodNames { get; } = new List<string>
          {
            "EnableRelativeHeadPosition",
            "EnableRotateAxisSettingsWithHead"
          };
    }
}
