/*
 * Gives the profile list and toast view models for one game, looked up by game id.
 */
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.ViewModels
{
    public interface IUserInterfaceForLegacy
    {
        ProfileListViewModel GetProfileList(GameId gameId);
        ToastViewModel GetToast(GameId gameId);
    }
}
