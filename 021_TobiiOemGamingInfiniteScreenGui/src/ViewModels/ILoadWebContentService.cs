/*
 * Contract with two parameterless operations for loading home page content.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels
{
    public interface ILoadWebContentService
    {
        void LoadHomePageBody();
        void LoadHomePagesNextVersion();
    }
}
