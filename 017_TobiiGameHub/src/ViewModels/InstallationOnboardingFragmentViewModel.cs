/*
 * First-run onboarding step, ranked first by SortingIndex, that offers desktop and Start menu
 * shortcuts with both options preselected. It appears only when the installation API reports a
 * first run and the user has not yet continued. Continue creates whichever shortcuts are still
 * checked and then hides the step.
 */
using Caliburn.Micro;
using Tobii.Gaming.Squirrel.Net;

namespace Tobii.GameHub.ViewModels
{
    public class InstallationOnboardingFragmentViewModel : Screen, IOnboardingFragmentViewModel
    {
        private readonly IInstallationApi _installationApi;
        private bool _continueClicked;
        private bool _addDesktopShortcut;
        private bool _addStartMenuShortcut;

        public int SortingIndex => 0;

        public bool ShowFragment => _installationApi.IsFirstRun && !_continueClicked;

        public InstallationOnboardingFragmentViewModel(IInstallationApi installationApi)
        {
            _installationApi = installationApi;
            _addDesktopShortcut = true;
            _addStartMenuShortcut = true;
        }

        public bool AddDesktopShortcut
        {
            get => _addDesktopShortcut;
            set => Set(ref _addDesktopShortcut, value);
        }

        public bool AddStartMenuShortcut
        {
            get => _addStartMenuShortcut;
            set => Set(ref _addStartMenuShortcut, value);
        }

        public void Continue()
        {
            _continueClicked = true;
            // The checkbox values are read at click time. If CreateShortcuts throws, the flag is
            // already set but ShowFragment is not re-raised.
            _installationApi.CreateShortcuts(_addDesktopShortcut, _addStartMenuShortcut);
            NotifyOfPropertyChange(() => ShowFragment);
        }
    }
}
