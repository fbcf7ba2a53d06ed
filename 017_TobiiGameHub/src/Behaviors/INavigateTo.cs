/*
 * Requests navigation to the target identified by navigationId.
 */
namespace Tobii.GameHub.Behaviors
{
    public interface INavigateTo
    {
        void NavigateTo(string navigationId);
    }
}
