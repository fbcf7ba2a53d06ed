/*
 * Developer tool screen listing the runtime type names of every injected metric handler and
 * publisher. Both lists are filled once in the constructor and are not updated afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Tobii.GameHub.Tools.Metrics;
using Screen = Caliburn.Micro.Screen;

namespace Tobii.GameHub.ViewModels
{
    public class StatisticsToolViewModel : Screen, IGameHubTool
    {
        public string Description => "Tool for testing and showing statistics and metrics";

        public BindableCollection<string> MetricPublishers { get; private set; } = new BindableCollection<string>();
        public BindableCollection<string> MetricHandlers { get; private set; } = new BindableCollection<string>();

        public StatisticsToolViewModel(IEnumerable<IMetricHandler> handlers, IEnumerable<IMetricPublisher> publishers)
        {
            DisplayName = "Statistics";

            // Only the type names are kept; the handler and publisher instances themselves are not
            // stored.
            MetricHandlers.AddRange(handlers.Select(h => h.GetType().Name));
            MetricPublishers.AddRange(publishers.Select(p => p.GetType().Name));
        }
    }
}
