/*
 * Reports licence acceptance and onboarding visibility; AcceptEula records acceptance.
 */
namespace Tobii.GameHub.Domain.Interfaces
{
    public interface IEulaOnboarding
    {
        bool EulaAccepted { get; }
        bool ShowOnboarding { get; }

        void AcceptEula();
    }
}
