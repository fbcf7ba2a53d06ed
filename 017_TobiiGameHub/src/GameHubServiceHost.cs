/*
 * Hosts the service contract for one given object at the shared default address, using the shared
 * binding.
 */
using System;
using System.ServiceModel;
using Tobii.GameHub.Core;

namespace Tobii.GameHub
{
  public class GameHubServiceHost : ServiceHost
  {
    public GameHubServiceHost(object singletonInstance) : base(singletonInstance, new Uri(ServiceDefaults.GameHubServiceEndpointAddress))
    {
      AddServiceEndpoint(typeof(IGameHubService), ServiceDefaults.Binding, "");
    }
  }
}
