/*
 * Build information. BetaFeatureToggle turns on whenever IsBeta is true.
 */
namespace Tobii.GameHub.Core
{
    public interface IVersion
    {
        string CurrentVersion { get; }
        bool IsBeta { get; }
        bool IsLocalBuild { get; }
    }
}
