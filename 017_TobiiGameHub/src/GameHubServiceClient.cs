/*
 * Client proxy for the local service, used by a second instance to forward a show-game request to
 * the running one.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Tobii.GameHub.Core;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub
{
  public class GameHubServiceClient : ClientBase<IGameHubService>, IGameHubService, IDisposable
  {
    public GameHubServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
    {
    }

    public void ShowGameSettings(GameId gameId)
    {
      Channel.ShowGameSettings(gameId);
    }

    public void Dispose()
    {
      try
      {
        // Closing a faulted channel throws, so it is aborted instead. Communication and timeout
        // errors during Close also end in Abort and are swallowed, while any other error aborts
        // and is rethrown.
        if (State != CommunicationState.Faulted)
        {
          Close();
        }
        else
        {
          Abort();
        }
      }
      catch (CommunicationException)
      {
        Abort();
      }
      catch (TimeoutException)
      {
        Abort();
      }
      catch (Exception)
      {
        Abort();
        throw;
      }
    }
  }
}
