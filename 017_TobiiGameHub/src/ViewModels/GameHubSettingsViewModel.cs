/*
 * Backs the settings screen. Autostart state is read once from a registry-key wrapper in the
 * constructor, and each change to either autostart flag is recorded to statistics and written back
 * to that key. A background update check starts in the constructor; if it reports a new version,
 * it fills the two new-version properties, which raise change notifications. Calibration commands
 * go through a tracker configuration that exists only when the calibration toggle was enabled at
 * construction. Opening tools, showing the EULA and quitting for a restart are sent as messages
 * through the event aggregator, not handled here.
 */
using System;
using System.Threading.Tasks;
using Caliburn.Micro;
using NuGet;
using Tobii.Gaming.Squirrel.Net;
using Tobii.GameHub.Core;
using ILogger = Tobii.Gaming.Common.Net.Abstractions.ILogger;
using Tobii.GameHub.ViewModels.Features;
using Tobii.GameHub.Core.FeatureToggles;
using Tobii.GameHub.Core.FeatureToggles.Toggles;
using Tobii.GameHub.Core.Registry;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Domain.NextAdapters;
using Tobii.GameHub.Messages;
using Tobii.GameHub.Next.Infrastructure.Statistics;
using Tobii.GameHub.Properties;
using Tobii.GameHub.Services;

namespace Tobii.GameHub.ViewModels
{
    public class GameHubSettingsViewModel : Screen
    {
        private readonly IAutostartRegistryKey _autostartRegistryKey;
        private readonly IStatisticsRecorder _statisticsRecorder;
        private readonly IInstallationApi _installationApi;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILogger _logger;
        private readonly ITrackerStatusAdapter _trackerStatusAdapter;

        private bool _autostart;
        private bool _autostartHidden;
        private bool _isNewVersionInstalled;
        private string _newVersionInstalled;

        private readonly IFeatureToggle _showToolsFeatureToggle;
        private readonly IFeatureToggle _showCalibrationTools;
        private readonly IShowUserInfo _showUserInfo;
        private readonly EulaOnboardingFragmentViewModel _eulaOnboardingFragmentViewModel;
        private readonly IVersion _gameHubVersion;

        private ITrackerConfiguration _trackerConfiguration;

        public GameHubSettingsViewModel(IAutostartRegistryKey autostartRegistryKey,
            IStatisticsRecorder statisticsRecorder,
            IInstallationApi installationApi,
            IEventAggregator eventAggregator,
            ILogger logger,
            ITrackerStatusAdapter trackerStatusAdapter,
            ShowToolsFeatureToggle showToolsFeatureToggle,
            ShowCalibrationToolsFeatureToggle showCalibrationTools,
            Func<ITrackerConfiguration> trackerConfigurationFunc,
            IShowUserInfo showUserInfo,
            EulaOnboardingFragmentViewModel eulaOnboardingFragmentViewModel,
            IVersion gameHubVersion)
        {
            _autostartRegistryKey = autostartRegistryKey;
            _statisticsRecorder = statisticsRecorder;
            _installationApi = installationApi;
            _eventAggregator = eventAggregator;
            _logger = logger;
            _trackerStatusAdapter = trackerStatusAdapter;

            // Both flags start from what the key currently holds, so the toggles open matching the
            // stored state.
            _autostart = _autostartRegistryKey.ValueExists;
            _autostartHidden = _autostartRegistryKey.ShouldStartAsHidden;
            _showToolsFeatureToggle = showToolsFeatureToggle;
            _showCalibrationTools = showCalibrationTools;

            _showUserInfo = showUserInfo;
            _eulaOnboardingFragmentViewModel = eulaOnboardingFragmentViewModel;
            _gameHubVersion = gameHubVersion;

            // The toggle is read only once, here. When it is off, the factory is never called and
            // the field stays null, so the calibration commands do nothing and
            // CalibrationToolsInstalled reports false.
            _trackerConfiguration = _showCalibrationTools.Enabled
                ? trackerConfigurationFunc()
                : null;
            
            // The constructor does not wait for this task. Its result reaches the view later
            // through the new-version property setters, and the method catches its own exceptions.
            Task.Run(CheckForAndApplyUpdatesAsync);
        }

        public bool IsAutostartEnabled
        {
            get => _autostart;
            set
            {
                // The requested value is recorded before it is stored and written to the registry.
                _statisticsRecorder.Record("settings.autostart.enabled", value);
                _autostart = value;
                HandleAutostartBehaviour();
            }
        }
        
        public bool IsHiddenAutostartEnabled
        {
            get => _autostartHidden;
            set
            {
                _statisticsRecorder.Record("settings.autostart.hidden", value);
                _autostartHidden = value;
                HandleAutostartBehaviour();
            }
        }
        public bool IsAutostartDisabled => !_autostart && !_autostartHidden;

        /// <summary>
        /// Both flags drive one registry entry. If either flag is set, autostart is enabled and the
        /// hidden flag is passed along. For example, autostart false with hidden true gives
        /// Enable(true), so hidden autostart alone still turns autostart on. Only when both are
        /// false is the entry disabled.
        /// </summary>
        private void HandleAutostartBehaviour()
        {
            if (_autostart || _autostartHidden)
            {
                _autostartRegistryKey.Enable(_autostartHidden);
            }
            else
            {
                _autostartRegistryKey.Disable();
            }
        }

        public string HelpUrl => Resources.SyraVioSupportUrl;

        public void OpenGameHubSupport()
        {
            // The support-link event carries no payload, so an empty string is recorded.
            _statisticsRecorder.Record("ext_url.support.open", string.Empty);
            _showUserInfo.Show(HelpUrl);
        }

        public string CurrentVersion => _gameHubVersion.CurrentVersion;

        public bool IsNewVersionInstalled
        {
            get => _isNewVersionInstalled;
            set
            {
                _isNewVersionInstalled = value;
                NotifyOfPropertyChange(nameof(IsNewVersionInstalled));
            }
        }

        public string NewVersionInstalled
        {
            get => _newVersionInstalled;
            set
            {
                _newVersionInstalled = value;
                NotifyOfPropertyChange(nameof(NewVersionInstalled));
            }
        }
        
        public bool OpenToolsVisibility => _showToolsFeatureToggle.Enabled;
        
        public bool CalibrationToolsVisible => _showCalibrationTools.Enabled;

        /// <summary>
        /// Reports false whenever no configuration was created because calibration tools are turned
        /// off.
        /// </summary>
        public bool CalibrationToolsInstalled => _trackerConfiguration != null
            ? _trackerConfiguration.ToolsInstalled
            : false;

        public async void RestartApplication()
        {
            // The installation API is given a callback that publishes a quit message on the
            // calling thread.
            await _installationApi.RestartApplicationAsync(() => _eventAggregator.PublishOnCurrentThread(new QuitApplicationMessage()));
        }

        public void OpenTools()
        {
            // The toggle is checked again so that invoking the action while tools are hidden does
            // nothing. The tools screen is resolved from the container on each call.
            if (_showToolsFeatureToggle.Enabled)
            {
                _eventAggregator.PublishOnUIThread(new ActivateScreenMessage(IoC.Get<GameHubToolsViewModel>()));
            }
        }
        /// <summary>
        /// The null-conditional call makes this, and the two calibration calls below, no-ops when
        /// calibration is disabled.
        /// </summary>
        public void DisplaySetup() => _trackerConfiguration?.DisplaySetup();

        public void NewCalibration() => _trackerConfiguration?.NewCalibration();

        public void ReCalibration() => _trackerConfiguration?.ReCalibration();

        public void ShowEula()
        {
            // The fragment is switched to its already-accepted view before it is published for
            // display.
            _eulaOnboardingFragmentViewModel.ShowAccepted();
            _eventAggregator.PublishOnCurrentThread(new NewFragmentMessage(_eulaOnboardingFragmentViewModel));
        }

        private async Task CheckForAndApplyUpdatesAsync()
        {
            try
            {
                var newVersion = await _installationApi.CheckForAndApplyUpdatesAsync();
                // A null result means no update was applied. Otherwise the version is shown in
                // parentheses, e.g. "(2.1.0)".
                if (newVersion != null)
                {
                    IsNewVersionInstalled = true;
                    NewVersionInstalled = $"({newVersion})";
                }
            }
            catch (Exception e)
            {
                // Any failure in checking or applying updates is logged as an error and swallowed,
                // leaving the new-version properties unchanged.
                _logger.Write(Gaming.Common.Net.Abstractions.LogEntrySeverity.Error, e, "Cannot update application");
            }
        }
    }
}
