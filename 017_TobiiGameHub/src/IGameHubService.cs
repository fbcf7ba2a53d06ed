/*
 * WCF service contract whose single operation shows the settings for one game.
 */
using System.ServiceModel;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub
{
    [ServiceContract]
    public interface IGameHubService
    {
        [OperationContract]
        void ShowGameSettings(GameId gameId);
    }
}
