/*
 * Presents the status entries for one supported game: a Unity activation error, an important note,
 * a browse button, a HID setup prompt and a missing configuration file error. On activation it
 * subscribes to the application's events. On the first activation it also asks the factory for a
 * status reporter, passing itself as the presenter, and every activation then runs a status check
 * and refreshes all bindings. The Handle methods write the setup and error text, and computed Show
 * flags gate each entry on whether the game counts as installed. Setup runs the blocking HID
 * configuration on a worker thread while the progress bar is shown.
 */
namespace Tobii.GameHub.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using Caliburn.Micro;
    using Tobii.GameHub.ApplicationStatusCheck;
    using Tobii.GameHub.Core;
    using Tobii.GameHub.Core.FeatureToggles.Toggles;
    using Tobii.GameHub.Domain;
    using Tobii.GameHub.Domain.Interfaces;
    using Tobii.GameHub.Domain.SupportedUnity;
    using Tobii.GameHub.Messages;
    using Tobii.GameHub.Properties;

    public class GameStatusViewModel : Screen, IStatusPresenter, IHandle<HidMapperReadyMessage>, IHandle<HidAppConfigurationFileReadyMessage>, IHandle<HidConfigurationNeededMessage>
    {
        private readonly ISupportedApplication _supportedApplication;
        private readonly IApplicationStatusReporterFactory _statusReporterFactory;
        private readonly InstallAllGamesFeatureToggle _installAllGamesToggle;
        private readonly Action _browseForGame;
        private IApplicationStatusReporter _statusReporter;

        public GameStatusViewModel(
                ISupportedApplication supportedApplication,
                IApplicationStatusReporterFactory statusReporterFactory,
                InstallAllGamesFeatureToggle installAllGamesToggle,
                Action browseForGame)
        {
            _supportedApplication = supportedApplication;
            _statusReporterFactory = statusReporterFactory;
            _installAllGamesToggle = installAllGamesToggle;
            _browseForGame = browseForGame;
        }

        /// <summary>
        /// The setters of the underlying values raise a change for this property alongside their
        /// own Show flag.
        /// </summary>
        public bool IsAnyStatusShown => ShowUnityActivationErrorMessage || ShowImportantNote ||
                ShowBrowseForGameButton || ShowSetup || ShowConfigurationFileMissingError;

        /// <summary>
        /// A game counts as installed when it is detected or when the install-all toggle is on, so
        /// with the toggle on every entry except the browse button can show.
        /// </summary>
        private bool IsInstalled => _supportedApplication.IsInstalled || _installAllGamesToggle.Enabled;

        private string _unityActivationErrorMessage;
        public bool ShowUnityActivationErrorMessage => IsInstalled && !string.IsNullOrEmpty(UnityActivationErrorMessage);
        public string UnityActivationErrorMessage
        {
            get { return _unityActivationErrorMessage; }
            private set
            {
                // Set returns true only when the value actually changed, so the dependent flags
                // are re-announced only then.
                if (Set(ref _unityActivationErrorMessage, value))
                {
                    NotifyOfPropertyChange(nameof(ShowUnityActivationErrorMessage));
                    NotifyOfPropertyChange(nameof(IsAnyStatusShown));
                }
            }
        }

        public bool ShowImportantNote => IsInstalled && !string.IsNullOrEmpty(ImportantNote);

        public string ImportantNote
        {
            get
            {
                // The stored note is a resource key; an empty key yields an empty string without a
                // lookup, and the looked-up text is what the view shows.
                if (string.IsNullOrEmpty(_supportedApplication.ImportantNote))
                {
                    return string.Empty;
                }

                return GameResources.ResourceManager.GetString(_supportedApplication.ImportantNote);
            }
        }

        public bool ShowBrowseForGameButton => !IsInstalled;

        public bool HasGameHubSettings => !(_supportedApplication is SourceIntegrationSupportedApplication);

        public void BrowseForGame()
        {
            _browseForGame.Invoke();
        }

        private bool _isSetupNeeded;

        private bool IsSetupNeeded
        {
            get { return _isSetupNeeded; }
            set
            {
                if (value == _isSetupNeeded)
                {
                    return;
                }
                _isSetupNeeded = value;
                NotifyOfPropertyChange(nameof(ShowSetup));
                NotifyOfPropertyChange(nameof(IsAnyStatusShown));
            }
        }

        /// <summary>
        /// Setup is offered only for installed games after a HidConfigurationNeededMessage has
        /// flagged it as needed.
        /// </summary>
        public bool ShowSetup => IsInstalled && IsSetupNeeded;

        private string _setupDescription;
        public string SetupDescription
        {
            get { return _setupDescription; }
            private set { Set(ref _setupDescription, value); }
        }

        private string _setupButtonLabel;
        public string SetupButtonLabel
        {
            get { return _setupButtonLabel; }
            private set { Set(ref _setupButtonLabel, value); }
        }

        private bool _showSetupProgressBar;
        public bool ShowSetupProgressBar
        {
            get { return _showSetupProgressBar; }
            private set { Set(ref _showSetupProgressBar, value); }
        }

        public bool ShowSetupError => !string.IsNullOrEmpty(SetupError);

        private string _setupError;
        public string SetupError
        {
            get { return _setupError; }
            private set
            {
                if (Set(ref _setupError, value))
                {
                    NotifyOfPropertyChange(nameof(ShowSetupError));
                }
            }
        }

        private bool _canSetup;
        public bool CanSetup
        {
            get { return _canSetup; }
            private set { Set(ref _canSetup, value); }
        }

        /// <summary>
        /// Button action that runs the configuration with the popup enabled; by Caliburn convention
        /// CanSetup guards it, so the button is disabled while a run is in progress.
        /// </summary>
        public async void Setup()
        {
            await ConfigureBlockingHid(true);
        }

        public async Task ConfigureBlockingHid(bool showPopup)
        {
            // Only a HID status reporter can configure; for any other reporter this method does
            // nothing and leaves the setup state untouched.
            if (_statusReporter is HidApplicationStatusReporter hidStatus)
            {
                // Clears the previous failure text and disables the setup button before the run,
                // so the button cannot start a second run meanwhile.
                SetupError = null;
                ShowSetupProgressBar = true;
                CanSetup = false;

                // The configuration message is handled on a thread-pool thread, and the await
                // resumes here afterwards to hide the progress bar and re-enable the button.
                await Task.Run(() => hidStatus.Handle(new ConfigureHidMapperBlockingHidMessage(showPopup)));

                ShowSetupProgressBar = false;
                CanSetup = true;
            }
        }

        private string _configurationFileMissingError;
        public bool ShowConfigurationFileMissingError => IsInstalled && !string.IsNullOrEmpty(ConfigurationFileMissingError);
        public string ConfigurationFileMissingError
        {
            get { return _configurationFileMissingError; }
            private set
            {
                if (Set(ref _configurationFileMissingError, value))
                {
                    NotifyOfPropertyChange(nameof(ShowConfigurationFileMissingError));
                    NotifyOfPropertyChange(nameof(IsAnyStatusShown));
                }
            }
        }

        public void Handle(HidMapperReadyMessage message)
        {
            // When the mapper is ready, the previous description and label are left as they were.
            if (!message.IsReady)
            {
                SetupDescription = message.ConfigureHidDescription;
                SetupButtonLabel = message.ConfigureButtonTitle;
            }
        }

        public void Handle(HidAppConfigurationFileReadyMessage message)
        {
            // A ready file clears the error; otherwise the message text becomes the error.
            ConfigurationFileMissingError = message.IsReady ? null : message.Text;
        }

        public void Handle(HidConfigurationNeededMessage message)
        {
            SetupError = message.FailedAttemptText;
            IsSetupNeeded = message.IsNeeded;
            // The setup button is enabled exactly when setup is needed.
            CanSetup = IsSetupNeeded;
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            _supportedApplication.IsProcessRunningChanged += SupportedApplicationIsRunningChanged;

            if (_supportedApplication is ISupportedUnityApplication unityApp)
            {
                unityApp.ActivationError += UnityAppOnActivationError;
            }

            // The reporter is created and initialised once and kept for later activations, while
            // the status check below runs on every activation.
            if (_statusReporter == null)
            {
                _statusReporter = _statusReporterFactory.CreateFromSupportedApplication(_supportedApplication, this);
                _statusReporter.Initialize();
            }

            _statusReporter.CheckApplicationStatus();

            // Refresh raises change notifications for all properties, so the computed Show flags
            // and ImportantNote are re-read after the check.
            Refresh();
        }

        protected override void OnDeactivate(bool close)
        {
            // Removes both handlers added in OnActivate, so repeated activation does not attach
            // them twice.
            if (_supportedApplication is ISupportedUnityApplication unityApp)
            {
                unityApp.ActivationError -= UnityAppOnActivationError;
            }

            _supportedApplication.IsProcessRunningChanged -= SupportedApplicationIsRunningChanged;
            base.OnDeactivate(close);
        }

        private void SupportedApplicationIsRunningChanged()
        {
            // Once the game process runs, an earlier access-denied message is cleared; the process
            // stopping leaves it unchanged.
            if (_supportedApplication.IsProcessRunning)
            {
                UnityActivationErrorMessage = null;
            }
        }

        private void UnityAppOnActivationError(UnityGamePluginInvokationException invocationException)
        {
            // Only failures whose full message contains "access is denied", compared in lower
            // case, produce a message; others are ignored here.
            if (!invocationException.GetFullMessage().ToLowerInvariant().Contains("access is denied"))
            {
                return;
            }

            // The message is set 200 ms later from a task continuation rather than directly in the
            // handler.
            Task.Delay(200).ContinueWith(_ => UnityActivationErrorMessage = Resources.UnityGameAccessDenied);
        }
    }
}
