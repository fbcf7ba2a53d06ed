/*
 * User interface entry point that opens a game's settings by GameId.
 */
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub
{
    public interface IUserInterface
    {
        void ShowGameSettings(GameId gameId);
    }
}
