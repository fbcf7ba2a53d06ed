/*
 * Autostart entry for this app, stored in the Run key under the value name "Tobii GameHub".
 */
using Tobii.GameHub.Core.Registry;

namespace Tobii.GameHub.Infrastructure.Registry
{
    internal class GameHubAutostartRegistryKey : AutostartRegistryKey
    {
        public GameHubAutostartRegistryKey()
            : base("Tobii GameHub")
        {
        }
    }
}
