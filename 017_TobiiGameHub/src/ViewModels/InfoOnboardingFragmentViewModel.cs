/*
 * Onboarding step that shows getting-started information and ranks third by SortingIndex. It hides
 * once Continue is clicked in this session, or for good when the registry flag is off.
 * DoNotShowAgain is the inverse of that flag and writes the registry as soon as it is set.
 */
using Caliburn.Micro;
using Tobii.GameHub.Core.Registry;
using Tobii.GameHub.Services;
using Tobii.GameHub.Properties;

namespace Tobii.GameHub.ViewModels
{
    public class InfoOnboardingFragmentViewModel : Screen, IOnboardingFragmentViewModel
    {
        private readonly IGameHubRegistryKey _gameHubRegistryKey;
        private bool _continueClicked;
        private readonly IShowUserInfo _showUserInfo;

        public InfoOnboardingFragmentViewModel(IGameHubRegistryKey gameHubRegistryKey, IShowUserInfo showUserInfo)
        {
            _gameHubRegistryKey = gameHubRegistryKey;
            _showUserInfo = showUserInfo;
        }

        public int SortingIndex => 2;

        /// <summary>
        /// _continueClicked is not persisted, so only the registry flag hides the step on later
        /// runs.
        /// </summary>
        public bool ShowFragment => _gameHubRegistryKey.ShowOnboardingInfo && !_continueClicked;

        public bool DoNotShowAgain
        {
            get => !_gameHubRegistryKey.ShowOnboardingInfo;
            set => _gameHubRegistryKey.ShowOnboardingInfo = !value;
        }

        public void Continue()
        {
            _continueClicked = true;
            NotifyOfPropertyChange(() => ShowFragment);
        }

        public void GoToGettingStartedGuideWebpage()
        {
            // Opens the URL from Resources.SyraVioGettingStartedUrl through IShowUserInfo.
            _showUserInfo.Show(Resources.SyraVioGettingStartedUrl);
        }
    }
}
