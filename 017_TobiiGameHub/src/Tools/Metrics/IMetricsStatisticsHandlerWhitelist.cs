/*
 * Lists the method names allowed through for metrics statistics.
 */
using System.Collections.Generic;

namespace Tobii.GameHub.Tools.Metrics
{
    public interface IMetricsStatisticsHandlerWhitelist
    {
        List<string> WhiteListedMethodNames { get; }
    }
}
