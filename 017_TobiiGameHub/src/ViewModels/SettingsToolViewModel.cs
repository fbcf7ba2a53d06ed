/*
 * Developer tool screen for resetting first-run state: it can show the EULA fragment again, clear
 * the stored accepted EULA version, and set the registry flag that asks for onboarding info. State
 * changes go through IGameHubRegistryKey, while showing the EULA goes through the event
 * aggregator.
 */
using Tobii.GameHub.Core.Registry;
using Caliburn.Micro;
using Tobii.GameHub.Messages;
using Screen = Caliburn.Micro.Screen;

namespace Tobii.GameHub.ViewModels
{
    public class SettingsToolViewModel : Screen, IGameHubTool
    {
        private readonly IGameHubRegistryKey _gameHubRegistryKey;
        private readonly IEventAggregator _eventAggregator;
        private readonly EulaOnboardingFragmentViewModel _eulaViewModel;

        public SettingsToolViewModel(IGameHubRegistryKey gameHubRegistryKey, IEventAggregator eventAggregator, EulaOnboardingFragmentViewModel eulaViewModel)
        {
            _gameHubRegistryKey = gameHubRegistryKey;
            _eventAggregator = eventAggregator;
            _eulaViewModel = eulaViewModel;
            DisplayName = "Settings";
        }

        public string Description => "Tool for changing settings and behavior of gameub for testing";

        public void ShowEula()
        {
            _eulaViewModel.ShowAccepted();
            // The fragment is put into its accepted display state before being published on the UI
            // thread.
            _eventAggregator.PublishOnUIThread(new NewFragmentMessage(_eulaViewModel));
        }

        public void UnacceptEula()
        {
            _gameHubRegistryKey.AcceptedEulaVersion = 0.ToString();
        }

        public void ShowOnboarding()
        {
            _gameHubRegistryKey.ShowOnboardingInfo = true;
        }
    }
}
