/*
 * Onboarding screen fragment with a sort position and a flag saying whether it shows.
 */
using Caliburn.Micro;

namespace Tobii.GameHub.ViewModels
{
    public interface IOnboardingFragmentViewModel : IScreen
    {
        int SortingIndex { get; }
        bool ShowFragment { get; }
    }
}
