/*
 * Collects every injected IGameHubTool into a bindable collection of screens, so a view can list
 * the tools.
 */
using Caliburn.Micro;
using System.Collections.Generic;

namespace Tobii.GameHub.ViewModels
{
    public class GameHubToolsViewModel : Screen
    {
        public BindableCollection<IScreen> Tools { get; private set; } = new BindableCollection<IScreen>();

        public GameHubToolsViewModel(IEnumerable<IGameHubTool> tools)
        {
            Tools.AddRange(tools);
        }
    }
}
