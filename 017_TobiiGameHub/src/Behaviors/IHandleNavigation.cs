/*
 * Lets a receiver navigate to the item with the given name.
 */
namespace Tobii.GameHub.Behaviors
{
    public interface IHandleNavigation
    {
        void NavigateTo(string itemName);
    }
}
