/*
 * Contract for navigating to a target identified by a string.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.Behaviors
{
    public interface INavigateTo
    {
        void NavigateTo(string navigationId);
    }
}
