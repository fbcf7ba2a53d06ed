/*
 * A Caliburn.Micro screen offered as a tool, with a description.
 */
using Caliburn.Micro;

namespace Tobii.GameHub.ViewModels
{
    public interface IGameHubTool : IScreen
    {
        string Description { get; }
    }
}
