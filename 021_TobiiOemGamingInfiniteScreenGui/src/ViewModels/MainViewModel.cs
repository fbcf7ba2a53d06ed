/*
 * Runs the main window: it conducts the home, games, help and settings screens with one active at
 * a time, and routes navigation from the search box, game selection and buttons. It watches the
 * EyeX engine's eye-tracking state to show or hide a no-tracker alert, shows string messages from
 * the event aggregator as an alert that a four-second timer hides, opens configured web pages
 * while recording usage statistics, and runs a manual rescan of installed games in the background.
 * Most bindings read through to the supported-applications view model, whose property changes
 * refresh every binding here.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using System.Windows.Threading;

    using Caliburn.Micro;

    using Tobii.Common.Logging;
    using Tobii.EyeX;
    using Tobii.EyeX.Framework;
    using Tobii.Oem.Gaming.Common;
    using Tobii.Oem.Gaming.Common.Statistics;
    using Tobii.Oem.Gaming.GameHub.Domain;
    using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
    using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
    using Tobii.Oem.Gaming.InfiniteScreen.Core;
    using Tobii.Oem.Gaming.InfiniteScreen.Gui.Behaviors;

    #endregion

    /// <summary>
    /// Implementing IHandle&lt;string&gt; means any string published on the event aggregator
    /// arrives at Handle and is shown as an alert.
    /// </summary>
    public class MainViewModel : Conductor<IMainScreenViewModelItem>.Collection.OneActive, IHandle<string>, IHandle, INavigateTo
    {
        private readonly InfiniteScreenRegistryKey _infiniteScreenRegistryKey;

        private readonly IWindowManager _windowManager;

        private readonly Func<string, MessageDialogViewModel> _messageDialogViewModelFactory;

        private Func<ISupportedApplication, SupportedApplicationDetailedViewModel> _supportedApplicationDetailedViewModelFactory;

        private IApplicationVersionMonitor _applicationVersionMonitor;

        private IUsageStatisticsRecorder _usageStatisticsRecorder;

        private readonly IInstalledApplicationsRepository _installedApplicationsRepository;

        /// <summary>
        /// Started by Handle; each tick hides the generic alert, four seconds after the start.
        /// </summary>
        private DispatcherTimer _alertTimer;

        private Host _eyeXHost;

        /// <summary>
        /// Raises Changed with the engine's eye-tracking state, which EngineStateChanged turns into
        /// alert visibility.
        /// </summary>
        private EngineStateObserver<EyeTrackingDeviceStatus> _engineStateObserver;

        public HomeViewModel HomePanel { get; private set; }

        public SupportedApplicationsViewModel SupportedApplications { get; private set; }

        public InfiniteScreenSettingsViewModel InfiniteScreenSettings { get; private set; }

        public bool GenericAlertIsVisible { get; private set; } = false;

        public string GenericAlertText { get; private set; }

        /// <summary>
        /// False when InstalledGames is null or empty.
        /// </summary>
        public bool InstalledGamesListIsVisible => SupportedApplications.InstalledGames?.Any() ?? false;

        /// <summary>
        /// True only for a non-null, empty list; a null list gives false here too, so both the list
        /// and this text stay hidden.
        /// </summary>
        public bool NoInstalledGamesTextIsVisible => !SupportedApplications.InstalledGames?.Any() ?? false;

        public string GameFilterString
        {
            get
            {
                return SupportedApplications.SearchString;
            }

            set
            {
                // Assigning the current value again does nothing, so no navigation or notification
                // repeats.
                if (SupportedApplications.SearchString != value)
                {
                    SupportedApplications.SearchString = value;
                    // A search cleared to empty or whitespace returns Home; any other text clears
                    // the game selection and shows the games screen.
                    if (string.IsNullOrWhiteSpace(SupportedApplications.SearchString))
                    {
                        NavigateTo("Home");
                    }
                    else
                    {
                        SupportedApplications.NoItemSelected = true;
                        NavigateTo("Games");
                    }

                    NotifyOfPropertyChange(() => GameFilterString);
                }
            }
        }

        public void ClearFilterString()
        {
            // Goes through the setter, so clearing also navigates Home when text was present.
            GameFilterString = "";
        }

        /// <summary>
        /// Formats the version reported by the monitor each time it is read.
        /// </summary>
        public string CurrentVersion => _applicationVersionMonitor.CurrentVersion.ToString();

        public bool CanScanForGamesButton { get; private set; } = true;

        /// <summary>
        /// Starts visible and stays so until the engine reports a status outside the four handled
        /// in EngineStateChanged.
        /// </summary>
        public bool NoEyetrackerAlertIsVisible { get; private set; } = true;

        public MainViewModel(
            HomeViewModel homeViewModel,
            SupportedApplicationsViewModel supportedApplicationsViewModel,
            InfiniteScreenSettingsViewModel infiniteScreenSettingsViewModel,
            HelpViewModel helpViewModel,
            IGameHub gameHub,
            Func<ISupportedApplication, SupportedApplicationDetailedViewModel> supportedApplicationDetailedViewModelFactory,
            InfiniteScreenRegistryKey infiniteScreenRegistryKey,
            IEventAggregator eventAggregator,
            IWindowManager windowManager,
            Func<string, MessageDialogViewModel> messageDialogViewModelFactory,
            IApplicationVersionMonitor applicationVersionMonitor,
            IUsageStatisticsRecorder usageStatisticsRecorder,
            IInstalledApplicationsRepository installedApplicationsRepository)
        {
            _applicationVersionMonitor = applicationVersionMonitor;
            _usageStatisticsRecorder = usageStatisticsRecorder;
            _installedApplicationsRepository = installedApplicationsRepository;

            this.DisplayName = "Tobii GameHub";
            _eyeXHost = new Host();
            // The host is set up as a WPF agent before the state observer is created on its
            // context.
            _eyeXHost.InitializeWpfAgent();
            _engineStateObserver = new EngineStateObserver<EyeTrackingDeviceStatus>(_eyeXHost.Context, "eyeTracking.state");
            _engineStateObserver.Changed += EngineStateChanged;

            HomePanel = homeViewModel;
            SupportedApplications = supportedApplicationsViewModel;

            this.InfiniteScreenSettings = infiniteScreenSettingsViewModel;

            // A null property name tells Caliburn.Micro that every property changed, so any change
            // in the games view model refreshes GameFilterString and the installed-games
            // visibility flags here.
            SupportedApplications.PropertyChanged += (sender, eargs) => { NotifyOfPropertyChange(null); };

            _supportedApplicationDetailedViewModelFactory = supportedApplicationDetailedViewModelFactory;

            // NavigateTo calls Single() on Items, so each screen type must appear exactly once and
            // be added before the first NavigateTo call below.
            Items.AddRange(new List<IMainScreenViewModelItem>
                               {
                                   homeViewModel,
                                   supportedApplicationsViewModel,
                                   helpViewModel,
                                   infiniteScreenSettingsViewModel
                               });

            this._infiniteScreenRegistryKey = infiniteScreenRegistryKey;

            eventAggregator.Subscribe(this);
            this._windowManager = windowManager;
            this._messageDialogViewModelFactory = messageDialogViewModelFactory;

            _alertTimer = new System.Windows.Threading.DispatcherTimer();
            _alertTimer.Interval = TimeSpan.FromSeconds(4);
            _alertTimer.Tick += AlertTimerIsUp;

            NavigateTo("Home");

            SupportedApplications.SelectedGameChanged += (s, e) =>
            {
                // A cleared selection returns Home; any selected game shows the games screen.
                NavigateTo(SupportedApplications.SelectedAllGame == null ? "Home" : "Games");
            };

            // Each update to the game lists refreshes every binding through
            // GameListDependentInitialization.
            SupportedApplications.GameListsUpdated += GameListDependentInitialization;
        }

        private void GameListDependentInitialization()
        {
            this.Refresh();
        }

        private void EngineStateChanged(object sender, EngineStateValue<EyeTrackingDeviceStatus> e)
        {
            // Only these four statuses show the alert; any other status hides it.
            NoEyetrackerAlertIsVisible =
                e.Value == EyeTrackingDeviceStatus.AccessDisallowed
                || e.Value == EyeTrackingDeviceStatus.NotConnected
                || e.Value == EyeTrackingDeviceStatus.DeviceFailure
                || e.Value == EyeTrackingDeviceStatus.Configuring;
            NotifyOfPropertyChange(() => NoEyetrackerAlertIsVisible);
        }

        public void Handle(string message)
        {
            // Text and visibility are set before a full refresh, then the timer is started;
            // AlertTimerIsUp clears both.
            GenericAlertIsVisible = true;
            GenericAlertText = message;
            NotifyOfPropertyChange(null);

            _alertTimer.Start();
        }

        /// <summary>
        /// An unknown id leaves the active screen unchanged; the help screen has no id in this
        /// switch.
        /// </summary>
        public void NavigateTo(string navigationId)
        {
            switch (navigationId)
            {
                case "Home":
                    ActivateItem(Items.OfType<HomeViewModel>().Single());
                    break;
                case "Settings":
                    ActivateItem(Items.OfType<InfiniteScreenSettingsViewModel>().Single());
                    break;
                case "Games":
                    ActivateItem(Items.OfType<SupportedApplicationsViewModel>().Single());
                    break;
            }
        }

        private void AlertTimerIsUp(object sender, EventArgs e)
        {
            GenericAlertText = "";
            GenericAlertIsVisible = false;
            NotifyOfPropertyChange(() => GenericAlertIsVisible);
        }

        public void GoBackHome()
        {
            // The selection is cleared first, so no game is left selected when the home screen
            // shows.
            SupportedApplications.SelectedAllGame = null;
            NavigateTo("Home");
        }

        public void GoToGeneralSettings()
        {
            // Unlike GoBackHome this targets Settings, which the selection handler never navigates
            // to.
            SupportedApplications.SelectedAllGame = null;
            NavigateTo("Settings");
        }

        public void LearnMoreButton()
        {
            // Does nothing while no game is selected.
            if (SupportedApplications.SelectedAllGame == null)
            {
                return;
            }

            var customWebPage = SupportedApplications.SelectedAllGame.WebPage.ToString();
            // Usage is recorded with the game's title before the page is opened through the shell.
            _usageStatisticsRecorder.Record("goto.web.gamepage", SupportedApplications.SelectedAllGame.Title);
            Process.Start(customWebPage);
        }

        public void GetGameButton()
        {
            if (SupportedApplications.SelectedAllGame == null)
            {
                return;
            }

            string url;
            // Unsupported applications link to their own page with a #getgame anchor; others fill
            // the GetGame_Url setting's format placeholder with the URL-encoded title, for example
            // Far Cry 5 becomes Far+Cry+5.
            if (SupportedApplications.SelectedAllGame is UnsupportedApplication unsupportedApplication)
            {
                url = unsupportedApplication.WebPage + "#getgame";
            }
            else
            {
                url = string.Format(ConfigurationManager.AppSettings["GetGame_Url"], WebUtility.UrlEncode(SupportedApplications.SelectedAllGame.Title));
            }

            _usageStatisticsRecorder.Record("goto.web.getgame", SupportedApplications.SelectedAllGame.Title);
            Process.Start(url);
        }

        public void GoToGamingWebpage()
        {
            // Records a usage event before opening the configured URL, as GoToDiscord does too.
            _usageStatisticsRecorder.Record("goto.web.gaming");
            Process.Start(ConfigurationManager.AppSettings["TobiiGamingUrl"]);
        }

        public void GoToDiscord()
        {
            _usageStatisticsRecorder.Record("goto.web.discord");
            Process.Start(ConfigurationManager.AppSettings["TobiiDiscordUrl"]);
        }

        public void GamePathButton(ISupportedApplication application)
        {
            SupportedApplications.BrowseForGameExecutable(application);
        }

        public void ScanForGamesButton()
        {
            // The button stays disabled until the background scan finishes, so it cannot start
            // overlapping scans.
            CanScanForGamesButton = false;
            NotifyOfPropertyChange(() => CanScanForGamesButton);

            // The scan runs on a worker thread and the task is discarded, so its exceptions are
            // handled inside it and the button is enabled again whatever the outcome.
            _ = Task.Run(async () =>
            {
                try
                {
                    var sw = new Stopwatch();
                    sw.Start();

                    await ScanForInstalledGamesAsync();

                    sw.Stop();
                    // For example a 250 ms scan is padded with a 350 ms sleep, while a scan of 600
                    // ms or more returns at once.
                    const int minScanningTimeMilliseconds = 600;
                    if (sw.ElapsedMilliseconds < minScanningTimeMilliseconds)
                    {
                        System.Threading.Thread.Sleep(minScanningTimeMilliseconds - (int)sw.ElapsedMilliseconds); // Slow down the scaning to make the user feel better
                    }
                }
                catch (Exception ex)
                {
                    this.LogInfo($"Manual scan for games failed: {ex}");
                    // The failure is logged and then shown through Handle, the same alert that
                    // event-aggregator messages use.
                    Execute.OnUIThread(() => Handle("Scanning for games failed"));
                }
                finally
                {
                    CanScanForGamesButton = true;
                    NotifyOfPropertyChange(() => CanScanForGamesButton);
                }
            });
        }

        public void DownloadVJoyDriver()
        {
            Process.Start(ConfigurationManager.AppSettings["VJoyDriverDownloadUrl"]);
        }

        /// <summary>
        /// Exceptions thrown here reach the catch block in ScanForGamesButton.
        /// </summary>
        private async Task ScanForInstalledGamesAsync()
        {
            this.LogInfo("Manual scan for games initiated");

            // Reinit to get up to date matching results
            await _installedApplicationsRepository.InitializeAsync();

            var updatedGames = 0;
            // Every known game is asked to refresh its install location, and only refreshes that
            // return true are counted.
            foreach (var game in SupportedApplications.AllGames)
            {
                if (game.TryRefreshInstallLocationInformation())
                {
                    updatedGames++;
                }
            }

            this.LogInfo($"Found {updatedGames} new matching games");
        }
    }
}
