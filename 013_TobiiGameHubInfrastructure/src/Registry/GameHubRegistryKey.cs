using Microsoft.Win32;
using Tobii.GameHub.Core.Registry;

namespace Tobii.GameHub.Infrastructure.Registry
{
    /// <summary>
    /// The app's own per-user values: window placement, accepted EULA version, whether onboarding info shows.
    /// </summary>
    internal class GameHubRegistryKey : CurrentUserRegistryKey, IGameHubRegistryKey
    {
        public const string KeyPath = "SOFTWARE\\SyraVio";

        public GameHubRegistryKey()
            : base(KeyPath)
        {
        }

        public byte[] SavedWindowPositionV2
        {
            get => RegistryKey.GetValue(nameof(SavedWindowPositionV2)) as byte[];
            set => RegistryKey.SetValue(nameof(SavedWindowPositionV2), value ?? new byte[0], RegistryValueKind.Binary);
        }

        /// <summary>
        /// "0" when no EULA was accepted.
        /// </summary>
        public string AcceptedEulaVersion
        {
            get => RegistryKey.GetValue(nameof(AcceptedEulaVersion), "0").ToString();
            set => RegistryKey.SetValue(nameof(AcceptedEulaVersion), value ?? "0");
        }

        /// <summary>
        /// True until set otherwise.
        /// </summary>
        public bool ShowOnboardingInfo
        {
            get => (int)RegistryKey.GetValue(nameof(ShowOnboardingInfo), 1) != 0;
            set => RegistryKey.SetValue(nameof(ShowOnboardingInfo), value ? 1 : 0, RegistryValueKind.DWord);
        }
    }
}
