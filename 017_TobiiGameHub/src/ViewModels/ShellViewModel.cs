/*
 * Main window conductor holding three fixed screens (settings, home, games) plus optional
 * experiment screens, with exactly one active at a time. Tab switching goes through ActivateItem,
 * and ChangeActiveItem re-raises the two tab toggle properties so bound toggles follow any
 * activation. Event-aggregator messages drive prerequisite checks, screen activation and
 * onboarding visibility. Tracker status and running-application events update banner flags, and a
 * second running game raises a warning and a user notification. SortListViewModel publishes a sort
 * message whenever the chosen game order changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Autofac.Extras.AttributeMetadata;
using Caliburn.Micro;
using Tobii.GameHub.Core;
using Tobii.GameHub.CustomControls;
using Tobii.GameHub.Domain;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Domain.NextAdapters;
using Tobii.GameHub.Domain.Utils;
using Tobii.GameHub.Experimental;
using Tobii.GameHub.Messages;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Statistics;
using Tobii.GameHub.Properties;
using Tobii.GameHub.Services;
using Tobii.Gaming.Squirrel.Net;

namespace Tobii.GameHub.ViewModels
{
    public sealed class ShellViewModel : Conductor<Screen>.Collection.OneActive,
        IHandle<Exception>, IHandle<PrerequisiteMessage>, IHandle<ActivateScreenMessage>, IHandle<FragmentChangedMessage>
    {
        /// <summary>
        /// Wait between the view attaching and the prerequisite check, so the check runs after the
        /// window has had time to show.
        /// </summary>
        private const int CheckForPrerequisitesDelayMs = 3000;
        private readonly GameHubSettingsViewModel _settings;
        private readonly ITrackerStatusAdapter _trackerStatusAdapter;
        private readonly HomeTabViewModel _homeTab;
        private readonly GamesTabViewModel _gamesTab;
        private readonly IStatisticsRecorder _statisticsRecorder;
        private readonly IEventAggregator _eventAggregator;
        private readonly IPrerequisite _prerequisite;
        private readonly IWindowManager _windowManager;
        private readonly IShowUserInfo _showUserInfo;
        private readonly IDispatcher _dispatcher;
        private readonly IApplicationActivationTracker _applicationActivationReporter;
        private readonly UserNotificationViewModel _userNotification;
        private readonly IVersion _gameHubVersion;
        private bool _showUserNotification;
        private bool _showMultipleApplicationWarning;
        private string _multipleApplicationWarningMessage;
        private bool _cannotTrackGameWindow;
        private bool _isNoTrackerConnected;

        public ShellViewModel(
            IEventAggregator eventAggregator,
            HomeTabViewModel homeTab,
            GamesTabViewModel gamesTab,
            GameHubSettingsViewModel gameHubSettings,
            [WithMetadata("priority", 1)] ITrackerStatusAdapter trackerStatusAdapter,
            IStatisticsRecorder statisticsRecorder,
            IWindowManager windowManager,
            IPrerequisite prerequisite,
            OnboardingFragmentsViewModel onboardingFragmentsViewModel,
            IShowUserInfo showUserInfo,
            IDispatcher dispatcher,
            IApplicationActivationTracker applicationActivationReporter,
            IInstallationApi installationApi,
            UserNotificationViewModel userNotification,
            ExperimentsRepo loadExperiments,
            [WithMetadata("priority", 1)] IVersion gameHubVersion)
        {
            _windowManager = windowManager;
            // Subscribing registers this instance for the four IHandle message types declared on
            // the class.
            eventAggregator.Subscribe(this);
            _settings = gameHubSettings;
            _trackerStatusAdapter = trackerStatusAdapter;
            _homeTab = homeTab;
            _gamesTab = gamesTab;
            _statisticsRecorder = statisticsRecorder;
            _eventAggregator = eventAggregator;
            _prerequisite = prerequisite;
            _showUserInfo = showUserInfo;
            _dispatcher = dispatcher;
            _applicationActivationReporter = applicationActivationReporter;
            // The handler runs on whatever thread raises the event, which is why
            // RunningApplicationChanged marshals through the dispatcher.
            _applicationActivationReporter.RunningApplicationChanged += RunningApplicationChanged;
            _userNotification = userNotification;
            _gameHubVersion = gameHubVersion;
            OnboardingFragmentsViewModel = onboardingFragmentsViewModel;
            _trackerStatusAdapter.TrackerStatusChanged += TrackerStatusChanged;
            TrackerStatusChanged(_trackerStatusAdapter.TrackerStatus); // needed since WPF could be initiated after HW connected -> no event would be called.
            // The order of adding fixes the order of Items: settings, home, games. Experiment
            // screens are activated later through LoadExperiment.
            Items.Add(_settings);
            Items.Add(_homeTab);
            Items.Add(_gamesTab);
            // When experiments are disabled the collection is empty rather than null, so bindings
            // to Experiments always have a list.
            Experiments = loadExperiments.Enabled ? new BindableCollection<IGameHubExperiment>(loadExperiments.LoadAll()) : new BindableCollection<IGameHubExperiment>();
        }

        public void Handle(Exception exception)
        {
            // ignore the exception. We want to handle the exception and nothing else. 
        }

        public bool ShowUserNotification
        {
            get => _showUserNotification;
            set => Set(ref _showUserNotification, value);
        }

        protected override void OnViewAttached(object view, object context)
        {
            base.OnViewAttached(view, context);

            // The continuation runs on a pool thread, so the message is published with
            // PublishOnUIThread and the prerequisite dialog opens on the UI thread.
            Task.Delay(CheckForPrerequisitesDelayMs)
               .ContinueWith(_ => _eventAggregator.PublishOnUIThread(new PrerequisiteMessage()));
        }
        
        protected override async void OnInitialize()
        {
            base.OnInitialize();

            // The embedded browser is initialised on the UI thread and awaited before any tab is
            // shown, since both tabs may host browser content.
            await Execute.OnUIThreadAsync(GameHubWebBrowser.InitializeChromium);

            switch (CommandLineArguments.ShowGame)
            {
                // Any non-negative command-line game index opens that game: for example 3 selects
                // GameId 3 in the games tab, while a negative value falls to the home tab.
                case var showGameIndexParam when showGameIndexParam >= 0:
                    ShowGamesTab(new GameId((int)CommandLineArguments.ShowGame));
                    break;
                default:
                    ShowHomeTab();
                    break;
            }
        }

        protected override void OnDeactivate(bool close)
        {
            // The browser shutdown is marshalled to the UI thread, the same thread that
            // initialised it in OnInitialize.
            Execute.OnUIThread(
                () => { GameHubWebBrowser.ShutdownChromium(); }
            );
            base.OnDeactivate(false);
        }

        protected override void ChangeActiveItem(Screen newItem, bool closePrevious)
        {
            base.ChangeActiveItem(newItem, closePrevious);
            // Both toggles are re-raised on every activation, including settings or experiment
            // screens, so neither stays visually checked when another screen becomes active.
            NotifyOfPropertyChange(() => IsShowingHomeTab);
            NotifyOfPropertyChange(() => IsShowingGamesTab);
        }

        public void OpenGameHubFeedback()
        {
            var baseUrl = Resources.SyraVioFeedbackUrl;
            var gameHubVersion = _gameHubVersion.CurrentVersion;
            _statisticsRecorder.Record("ext_url.feedback.open", "");

            var trackerModel = _trackerStatusAdapter.TrackerStatus.TrackerProductType.ToUrlString();
            // The fragment carries the app version and tracker product, e.g. base URL plus
            // "#ghversion=<version>&product=<product>".
            _showUserInfo.Show($"{baseUrl}#ghversion={gameHubVersion}&product={trackerModel}");
        }

        public void ShowSettings()
        {
            _statisticsRecorder.Record("show.settings.pressed");
            ActivateItem(_settings);
        }

        public void ShowHomeTab()
        {
            // The home tab is reloaded each time it is shown, before it becomes the active item.
            _homeTab.Reload();
            DisplayName = Resources.ApplicationName ?? "";
            ActivateItem(_homeTab);
        }

        public void ShowGamesTab(GameId? gameId)
        {
            DisplayName = Resources.ApplicationName ?? "";
            // An explicit id wins; otherwise the games tab's current selection is reused. When
            // both are null no selection message is sent, but the tab is still activated.
            var selectedGameId = gameId != null ? (GameId)gameId : _gamesTab.SelectedId;
            if (selectedGameId != null)
            {
                _eventAggregator.PublishOnUIThread(new SelectGameMessage(selectedGameId));
            }
            ActivateItem(_gamesTab);
        }

        public bool IsShowingHomeTab
        {
            get => Equals(ActiveItem, _homeTab);
            // The assigned value is ignored: a toggle write only switches to home when home is not
            // already active, and does nothing otherwise.
            set
            {
                if (!IsShowingHomeTab)
                {
                    _statisticsRecorder.Record("show.home.pressed");
                    ShowHomeTab();
                }
            }
        }

        public bool IsShowingGamesTab
        {
            get => Equals(ActiveItem, _gamesTab);
            // The assigned value is ignored here too. Switching in records a statistic and keeps
            // the current selection, while writing while already on the games tab publishes a
            // selection message with no game.
            set
            {
                if (IsShowingGamesTab == false)
                {
                    _statisticsRecorder.Record("show.games.pressed");
                    ShowGamesTab(_gamesTab.SelectedId);
                }
                else
                {
                    _eventAggregator.PublishOnUIThread(new SelectGameMessage(null));
                }
            }
        }

        public void GoToGamingWebpage()
        {
            _statisticsRecorder.Record("ext_url.tobii_gaming.open", "");
            _showUserInfo.Show(Resources.TobiiGamingUrl);
        }

        public void GoToDiscord()
        {
            _statisticsRecorder.Record("ext_url.discord.open", "");
            _showUserInfo.Show(Resources.TobiiDiscordUrl);
        }

        public bool CannotTrackGameWindow
        {
            get => _cannotTrackGameWindow;
            set => Set(ref _cannotTrackGameWindow, value);
        }
        public bool IsNoTrackerConnected
        {
            get => _isNoTrackerConnected;
            set => Set(ref _isNoTrackerConnected, value);
        }

        public bool ShowMultipleApplicationWarning
        {
            get => _showMultipleApplicationWarning;
            private set => Set(ref _showMultipleApplicationWarning, value);
        }

        public string MultipleApplicationWarningMessage
        {
            get => _multipleApplicationWarningMessage;
            private set => Set(ref _multipleApplicationWarningMessage, value);
        }

        /// <summary>
        /// The community link is hidden only when the UI culture name is exactly "zh-Hans"; related
        /// cultures with other names still show it.
        /// </summary>
        public bool ShowDiscordLink => Thread.CurrentThread.CurrentUICulture.Name != "zh-Hans";

        public UserNotificationViewModel UserNotification => _userNotification;

        /// <summary>
        /// Dismisses the notification and brings the main window forward without the topmost flag.
        /// </summary>
        public void UserNotificationOnOk()
        {
            ShowUserNotification = false;
            OpenMainWindow();
        }

        /// <summary>
        /// Copies both flags from the status object so the banners follow tracker changes; the
        /// constructor also calls this once with the current status.
        /// </summary>
        private void TrackerStatusChanged(TrackerStatus status)
        {
            CannotTrackGameWindow = status.CannotTrackGameWindow;
            IsNoTrackerConnected = status.IsNoTrackerConnected;
        }

        private void RunningApplicationChanged(object sender, RunningApplicationChangedEventArgs e)
        {
            // With no dispatcher the whole update is skipped. Otherwise the list is snapshotted
            // with ToArray so the count and first element come from one consistent read.
            _dispatcher?.Invoke(() =>
            {
                var runningApplications = _applicationActivationReporter.RunningApplications.ToArray();

                // Zero or one running application clears the warning, but only when a message is
                // set, so repeated events do not raise redundant property changes.
                if (runningApplications.Length < 2)
                {
                    if (!string.IsNullOrEmpty(MultipleApplicationWarningMessage))
                    {
                        MultipleApplicationWarningMessage = string.Empty;
                        ShowMultipleApplicationWarning = false;
                    }

                    return;
                }

                string title;
                string message;
                // With two or more applications running, the warning names the first entry in the
                // running list, e.g. "<Active game:> <title>".
                var details = $"{Resources.ActiveGameColon} {runningApplications.First().GameInfo.Title}";
                MultipleApplicationWarningMessage =
                    title = $"{Resources.MultipleGamesAreRunningTitle ?? ""}";
                MultipleApplicationWarningMessage =
                    $"{title}. {details + "."}";
                ShowMultipleApplicationWarning = true;

                _userNotification.Title = title;
                _userNotification.Message = message = Resources.MultipleGamesAreRunningMessage ?? "";
                _userNotification.Details = $"{details}";
                ShowUserNotification = true;

                // The notification is shown and the main window is opened topmost so the warning
                // appears above the running games.
                OpenMainWindow(true);
            });
        }

        public void Handle(PrerequisiteMessage message)
        {
            // Check for prerequisites (show message if not correct vc_std_x64 installed)
            if (!_prerequisite.IsCorrectVcRedistInstalled())
            {
                // ShowDialog is modal, so the HID change below runs only after the prerequisite
                // dialog has closed.
                _windowManager.ShowDialog(new PrerequisiteViewModel(_prerequisite), null, PopupWindowSettings());

                // Runs only when a game is selected; blocking HID is turned off for that game when
                // the redistributable check fails.
                _gamesTab.SelectedGame?.GameStatusViewModel.ConfigureBlockingHid(false);
            }
        }

        /// <summary>
        /// ExpandoObject implements IDictionary&lt;string, object&gt;, so the dynamic members set
        /// here become dictionary entries the window manager applies as window properties.
        /// </summary>
        private static IDictionary<string, object> PopupWindowSettings()
        {
            dynamic settings = new ExpandoObject();
            settings.WindowStyle = WindowStyle.None;
            settings.AllowsTransparency = true;
            settings.ResizeMode = ResizeMode.NoResize;
            settings.ShowInTaskbar = false;
            return settings;
        }

        /// <summary>
        /// Reuses the popup settings and adds a Topmost entry through the dictionary interface.
        /// </summary>
        private static IDictionary<string, object> PopupTopMostWindowSettings()
        {
            var settings = PopupWindowSettings();
            settings["Topmost"] = true;
            return settings;
        }
        
        public void OpenMainWindow(bool topMost = false)
        {
            // Published on the calling thread; RunningApplicationChanged calls this from inside
            // the dispatcher callback.
            _eventAggregator.PublishOnCurrentThread(new OpenMainWindowMessage(topMost));
        }

        public void QuitApplication()
        {
            _eventAggregator.PublishOnCurrentThread(new QuitApplicationMessage());
        }

        public void Handle(ActivateScreenMessage message)
        {
            // Lets other components switch the active screen without holding a reference to the
            // shell.
            ActivateItem(message.ActiveItem);
        }

        public void Handle(FragmentChangedMessage message)
        {
            // ShowOnboardingFragments is computed from the onboarding model, so it needs an
            // explicit change notice whenever a fragment changes.
            NotifyOfPropertyChange(() => ShowOnboardingFragments);
        }

        public bool ShowOnboardingFragments => OnboardingFragmentsViewModel.ShowToUser;
        public OnboardingFragmentsViewModel OnboardingFragmentsViewModel { get; private set; }
        public BindableCollection<IGameHubExperiment> Experiments { get; private set; }

        public void LoadExperiment(IGameHubExperiment gameHubExperiment)
        {
            // A null experiment passes null straight to ActivateItem.
            ActivateItem(gameHubExperiment?.Load());
        }
    }
    
    /// <summary>
    /// Supplies the list of sort orders for a picker and broadcasts the chosen order to listeners.
    /// </summary>
    public class SortListViewModel : Screen
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IList<GameSortOrder> _gameSortOrderValues;
        private GameSortOrder _selectedSortOrder;

        public SortListViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            // Every GameSortOrder value in enum declaration order; the selection starts at the
            // enum's default value.
            _gameSortOrderValues = Enum.GetValues(typeof(GameSortOrder)).Cast<GameSortOrder>().ToList();
        }

        public IEnumerable GameSortOrderValues => _gameSortOrderValues;

        public GameSortOrder SelectedSortOrder
        {
            get => _selectedSortOrder;
            set
            {
                // Set returns true only when the value actually changes, so choosing the current
                // order again publishes nothing.
                if (Set(ref _selectedSortOrder, value))
                {
                    _eventAggregator.PublishOnCurrentThread(new SortGamesMessage(_selectedSortOrder));
                }
            }
        }
    }
}
