/*
 * Wraps each injected feature toggle in a FeatureToggleViewModel and exposes them as a bindable
 * list, making this screen one of the tools that GameHubToolsViewModel can show.
 */
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Tobii.GameHub.Core.FeatureToggles;
using Tobii.GameHub.Core.FeatureToggles.Toggles;

namespace Tobii.GameHub.ViewModels
{
    public class FeatureToggleToolViewModel : Screen, IGameHubTool
    {
        public IObservableCollection<FeatureToggleViewModel> FeatureToggles { get; private set; }
        public string Description => "Tool for showing featuretoggles in gamehub";

        public FeatureToggleToolViewModel(IEnumerable<IFeatureToggle> toggles)
        {
            // Builds one view model per toggle, in the order the enumerable yields them.
            FeatureToggles = new BindableCollection<FeatureToggleViewModel>(toggles.Select(t => new FeatureToggleViewModel(t)));
            DisplayName = "Featuretoggles";
        }
    }
}
