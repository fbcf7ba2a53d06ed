/*
 * Holds the shared named-pipe address and binding so that the service host and its clients agree
 * on the endpoint, buffered transfer and message limits.
 */
using System.Security.Principal;
using System.ServiceModel.Channels;

namespace Tobii.GameHub
{
    public static class ServiceDefaults
    {
        public static string GameHubServiceEndpointAddress = "net.pipe://localhost/GameHubService/";

        /// <summary>
        /// Messages up to 10 MiB (10485760 bytes) are accepted, with a 5 MiB buffer pool.
        /// </summary>
        public static Binding Binding = new System.ServiceModel.NetNamedPipeBinding
        {
            TransferMode = System.ServiceModel.TransferMode.Buffered,
            MaxBufferPoolSize = 5242880,
            MaxBufferSize = 10485760,
            MaxReceivedMessageSize = 10485760
        };
    }
}
