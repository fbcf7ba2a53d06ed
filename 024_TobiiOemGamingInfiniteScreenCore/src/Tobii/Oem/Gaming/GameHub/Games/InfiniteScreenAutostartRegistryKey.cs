using Tobii.Oem.Gaming.Common.Registry;

namespace Tobii.Oem.Gaming.GameHub.Games
{
    /// <summary>
    /// The application's entry in the current user's Run key.
    /// </summary>
    public class InfiniteScreenAutostartRegistryKey : AutostartRegistryKey
    {
        public InfiniteScreenAutostartRegistryKey() : base("InfiniteScreen")
        {
        }
    }
}
