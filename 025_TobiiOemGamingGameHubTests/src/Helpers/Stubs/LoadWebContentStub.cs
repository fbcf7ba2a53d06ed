/*
 * An ILoadWebContentService whose two load methods do nothing, for view models that require one.
 */
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels;

namespace Tobii.Oem.Gaming.GameHub.Tests.Helpers.Stubs
{
    public class LoadWebContentStub : ILoadWebContentService
    {
        public void LoadHomePageBody()
        {
        }

        public void LoadHomePagesNextVersion()
        {
        }
    }
}
