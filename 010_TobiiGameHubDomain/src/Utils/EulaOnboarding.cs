using Tobii.GameHub.Core.Registry;
using Tobii.GameHub.Domain.Interfaces;

namespace Tobii.GameHub.Domain.Utils
{
    /// <summary>
    /// The licence counts as accepted while the stored accepted version is the current one; until
    /// then the licence step is shown.
    /// </summary>
    public class EulaOnboarding : IEulaOnboarding
    {
        public const string CurrentEulaVersion = "1";

        private readonly IGameHubRegistryKey _gameHubRegistryKey;

        public EulaOnboarding(IGameHubRegistryKey gameHubRegistryKey)
        {
            _gameHubRegistryKey = gameHubRegistryKey;
        }

        public bool EulaAccepted => _gameHubRegistryKey.AcceptedEulaVersion == CurrentEulaVersion;

        public bool ShowOnboarding => !EulaAccepted;

        public void AcceptEula()
        {
            _gameHubRegistryKey.AcceptedEulaVersion = CurrentEulaVersion;
        }
    }
}
