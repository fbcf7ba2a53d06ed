/*
 * Persisted hub settings: saved window position bytes, accepted EULA version and onboarding-info
 * flag.
 */
namespace Tobii.GameHub.Core.Registry
{
    public interface IGameHubRegistryKey
    {
        byte[] SavedWindowPositionV2 { get; set; }

        string AcceptedEulaVersion { get; set; }
        bool ShowOnboardingInfo { get; set; }
    }
}
