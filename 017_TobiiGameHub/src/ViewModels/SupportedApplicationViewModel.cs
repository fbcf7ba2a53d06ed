/*
 * Presents one supported game to the UI: its details, its install or configure state, and its
 * enable and feature settings, with the status and feature list hosted as two child screens that
 * stay active together. User edits mark the settings as changed and go through a throttle to
 * PropagateSettings, which dispatches UpdateSettingsFromLegacy only when the settings differ from
 * the last ones recorded. In the other direction, the state stream delivers this game's settings,
 * which are loaded into the application and recorded as last propagated. Subscribe runs on
 * activation and attaches the handlers and the stream subscription. Deactivation flushes pending
 * settings, then Unsubscribe detaches handlers and disposes what Subscribe created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Caliburn.Micro;
using Microsoft.Win32;
using Tobii.Gaming.Common.Net.Extensions;
using System.Globalization;
using AbreVinci.Embryo.App;
using AbreVinci.Embryo.Core;
using AbreVinci.Embryo.ReactiveUI;
using Tobii.GameHub.ApplicationStatusCheck;
using Tobii.GameHub.Core.FeatureToggles.Toggles;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Domain;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Domain.NextAdapters;
using Tobii.GameHub.Domain.SupportedUnity;
using Tobii.GameHub.Domain.Utils;
using Tobii.GameHub.Messages;
using Tobii.GameHub.Next.Core;
using Message = Tobii.GameHub.Next.Core.Message;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Statistics;
using Tobii.GameHub.Next.ViewModels;
using Tobii.GameHub.Services;

namespace Tobii.GameHub.ViewModels
{
    public class SupportedApplicationViewModel : Conductor<IScreen>.Collection.AllActive
    {
        private readonly ISupportedApplication _supportedApplication;
        private readonly IEventAggregator _eventAggregator;
        private readonly IThrottle _propagateSettingsThrottle;
        private readonly TimeSpan _propagationThrottlingTime = TimeSpan.FromMilliseconds(500);
        private readonly IShowUserInfo _showUserInfo;
        private readonly IStatisticsRecorder _statisticsRecorder;
        private readonly ITrackerStatusAdapter _trackerStatusAdapter;
        private readonly IMessageDispatcher<Message> _messageDispatcher;

        /// <summary>
        /// Read once at construction, where a missing toggle counts as disabled; when true, every
        /// game is treated as installed.
        /// </summary>
        private readonly bool _allGamesInstalledToggle;
        private readonly IProcessEventSource _processEventSource;
        private readonly IUserInterfaceForLegacy _userInterface;
        private readonly IStateSubject<State> _stateSubject;

        /// <summary>
        /// Guards the read, compare and write of _lastPropagatedGameSettings inside
        /// PropagateSettings.
        /// </summary>
        private readonly object _propagateSettingsLock = new object();
        private IApplicationStatusReporter _statusReporter;
        /// <summary>
        /// True while a change has not yet been propagated; OnDeactivate flushes it so nothing
        /// pending is lost when the page closes.
        /// </summary>
        private bool _settingsChanged;
        private DisplayableContent _contentState;
        private IDisposable _subscription;
        /// <summary>
        /// Written both by PropagateSettings and by the state subscription, so settings that
        /// arrived from the state stream count as already sent.
        /// </summary>
        private GameSettings _lastPropagatedGameSettings;

        public GameStatusViewModel GameStatusViewModel { get; }
        public ProfileListViewModel ProfileListViewModel { get; private set; }
        public ToastViewModel ToastViewModel { get; private set; }

        public FeatureSettingsListViewModel FeatureSettingsListViewModel { get; }

        /// <summary>
        /// Callback handed to FeatureSettingsListViewModel so feature edits take the same throttled
        /// path as other user changes.
        /// </summary>
        private void OnFeatureSettingChanged()
        {
            OnSettingChanged();
        }

        public SupportedApplicationViewModel(IApplicationStatusReporterFactory statusReporterFactory, ISupportedApplication supportedApplication,
            IProcessEventSource processEventSource, IEventAggregator eventAggregator, 
            IFeatureViewModelFactory featureViewModelFactory, IThrottle throttle, IShowUserInfo showUserInfo,
            IStatisticsRecorder statisticsRecorder, ITrackerStatusAdapter trackerStatusAdapter, IMessageDispatcher<Message> messageDispatcher,
            InstallAllGamesFeatureToggle installAllGamesToggle,
            IUserInterfaceForLegacy userInterface, IStateSubject<State> stateSubject)
        {
            _supportedApplication = supportedApplication;
            _eventAggregator = eventAggregator;
            _propagateSettingsThrottle = throttle;
            _showUserInfo = showUserInfo;
            _statisticsRecorder = statisticsRecorder;
            _trackerStatusAdapter = trackerStatusAdapter;
            _messageDispatcher = messageDispatcher;
            _userInterface = userInterface;
            _stateSubject = stateSubject;

            // Every throttled Invoke lands in PropagateSettings after the 500 ms delay set on the
            // next line.
            _propagateSettingsThrottle.ThrottleAction = PropagateSettings;
            _propagateSettingsThrottle.Delay = _propagationThrottlingTime;

            _allGamesInstalledToggle = installAllGamesToggle?.Enabled ?? false;
            _processEventSource = processEventSource;

            // Starts with any changes the application already holds, so they are propagated on
            // deactivation even if the user edits nothing.
            _settingsChanged = _supportedApplication.IsDirty;
            DisplayName = _supportedApplication.GameInfo.Title;

            // Runs before the child view models exist, so it must depend only on the application
            // itself.
            UpdateContentState();

            // BrowseForGame is passed in so the status view can start the executable picker.
            GameStatusViewModel = new GameStatusViewModel(_supportedApplication, statusReporterFactory, installAllGamesToggle, BrowseForGame);

            FeatureSettingsListViewModel = new FeatureSettingsListViewModel(_supportedApplication, featureViewModelFactory, OnFeatureSettingChanged);


            Items.Add(GameStatusViewModel);
            Items.Add(FeatureSettingsListViewModel);
        }


        public DisplayableContent ContentState
        {
            get => _contentState;
            set => Set(ref _contentState, value);
        }

        /// <summary>
        /// Chooses Unsupported for source-integrated games, Install when no install directory is
        /// known, otherwise Configurations.
        /// </summary>
        private void UpdateContentState()
        {
            if (_supportedApplication is SourceIntegrationSupportedApplication)
                ContentState = DisplayableContent.Unsupported;

            else
                ContentState = IsSupportedApplicationNotInstalled ? DisplayableContent.Install : DisplayableContent.Configurations;
        }

        public ISupportedApplication Game => _supportedApplication;

        public bool IsGameToggleVisible => HasRealFeatures && IsGameInstalled;

        public bool IsGameToggleEnabled => IsGameInstalled && IsNonUnityGameOrNotRunningUnityGame;

        /// <summary>
        /// The all-games toggle overrides detection, so with it enabled an uninstalled game reports
        /// true.
        /// </summary>
        public bool IsGameInstalled => _supportedApplication.IsInstalled || _allGamesInstalledToggle;

        public bool IsGameRunning => _supportedApplication.IsActivated;

        /// <summary>
        /// The &amp;&amp; binds tighter than ||, so this is HasRealFeatures &amp;&amp; ((installed
        /// &amp;&amp; no missing-config error &amp;&amp; no blocking-HID need) || toggle); with the
        /// toggle on, a game with real features shows settings even if its configuration file is
        /// missing.
        /// </summary>
        public bool GameSettingsIsVisible => HasRealFeatures
            && (IsGameInstalled && !GameStatusViewModel.ShowConfigurationFileMissingError && !IsConfigurationNeededForBlockingHid || _allGamesInstalledToggle);

        public string GameName => _supportedApplication.GameInfo.Title;

        public bool IsSupportedApplicationNotInstalled => _supportedApplication.InstallDirectoryPaths.IsEmpty();

        public bool IsConfigurationNeededForBlockingHid { get; set; }

        /// <summary>
        /// Changing this schedules a throttled propagation and refreshes every bound property,
        /// since visibility and content state depend on it.
        /// </summary>
        public bool IsSupportedApplicationEnabled
        {
            get => _supportedApplication.IsEnabled;
            set
            {
                // Records whether the value actually changed, so setting the same value leaves
                // nothing pending for deactivation.
                _settingsChanged = _supportedApplication.IsEnabled != value;
                _supportedApplication.IsEnabled = value;
                _propagateSettingsThrottle.Invoke();
                Refresh();
            }
        }

        public string CoverImageUrl => _supportedApplication.GameInfo?.CoverImageUrl ?? "";

        public string GameOneLiner => _supportedApplication.GameInfo?.Title ?? "";

        public string GameDescription => _supportedApplication.GameInfo?.Content ?? "";

        /// <summary>
        /// Spaces inside each genre become non-breaking spaces, so a genre name such as "Role
        /// playing" does not wrap mid-name; line breaks can only fall after the separating commas.
        /// </summary>
        public string GameGenres => string.Join(", ",
            _supportedApplication.GameInfo?.Genres.Select(s => s.Replace(' ', '\u00A0')));

        public string GameReleaseDate => _supportedApplication.GameInfo?.ReleaseDate.ToString("dd MMMM yyyy", CultureInfo.InvariantCulture) ?? "";
        public string GamePublishers => string.Join(", ", _supportedApplication.GameInfo?.Publishers);

        public string GameDevelopers  => string.Join(", ", _supportedApplication.GameInfo?.Developers);

        public string GameAgeRating => string.Join(", ", _supportedApplication.GameInfo?.AgeRating);

        /// <summary>
        /// Shows the store name if it is non-empty, else the store URL, else an empty string.
        /// </summary>
        public string GameStoreNameText => new[] { _supportedApplication.GameInfo?.StoreName, _supportedApplication.GameInfo?.StoreUrl }.FirstOrDefault(s => !string.IsNullOrEmpty(s)) ?? "";

        public bool GameSourceIntegratedIsVisible => _supportedApplication is SourceIntegrationSupportedApplication;

        public string[] GameFeatures
        {
            get
            {
                // Looks up a localized title under the key "<Id>Title" and falls back to the raw
                // feature id when the resource is missing.
                return _supportedApplication.SupportedFeatures.Select(f => Properties.Resources.ResourceManager.GetString(f.Id + "Title") ?? f.Id).ToArray();
            }
        }
        /// <summary>
        /// The about tab opens expanded whenever there are no settings to show, either because the
        /// game is not installed or because settings are hidden.
        /// </summary>
        public bool IsAboutGameTabInitiallyExpanded => !IsGameInstalled || !GameSettingsIsVisible;

        public bool GameSettingsTabIsVisible => !GameSourceIntegratedIsVisible;

        /// <summary>
        /// Unity games are only toggleable while their process is not running; any other game is
        /// toggleable whenever it is installed.
        /// </summary>
        private bool IsNonUnityGameOrNotRunningUnityGame => !(_supportedApplication is SupportedUnityApplication) || !_supportedApplication.IsProcessRunning;

        public void BackToGamesTab()
        {
            _eventAggregator.PublishOnUIThread(new SelectGameMessage());
        }

        /// <summary>
        /// Public entry point that runs the same subscription logic as framework activation.
        /// </summary>
        public void Activate()
        {
            OnActivate();
        }

        protected override void OnActivate()
        {
            Subscribe();
            base.OnActivate();
        }

        /// <summary>
        /// Besides notifying every property, this recomputes the content state and refreshes the
        /// status child, whose state depends on the same application.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            UpdateContentState();
            GameStatusViewModel.Refresh();
        }

        /// <summary>
        /// Lets the user locate the game executable; a valid choice sets the install location,
        /// enables the game and propagates at once, bypassing the throttle.
        /// </summary>
        public void BrowseForGame()
        {
            // Builds the dialog filter from the known process names; for names "a" and "b" the
            // filter is "Game executable|a.exe;b.exe", and with no names it is "*.exe".
            var exes = (_supportedApplication.ProcessNames ?? new[] { "*" }).Select(st => st + ".exe");
            string filter = "Game executable" + "|" + string.Join(";", exes);

            string initialDirectory = null;

            if (_supportedApplication.InstallDirectoryPaths.IsNotNull() && !_supportedApplication.InstallDirectoryPaths.IsEmpty())
            {
                initialDirectory = _supportedApplication.InstallDirectoryPaths[0];
            }

            var fileDialog = new OpenFileDialog
            {
                InitialDirectory = initialDirectory,
                DefaultExt = ".exe",
                Filter = filter
            };

            bool? result = fileDialog.ShowDialog();
            if (result == true)
            {
                var gameExecutable = new FileInfo(fileDialog.FileName);

                // A file that no longer exists and a location the application rejects get the same
                // error.
                if (gameExecutable.Exists && _supportedApplication.TrySetInstallLocation(gameExecutable.Directory))
                {
                    IsSupportedApplicationEnabled = true;
                    // Called directly so the new install location goes out immediately rather than
                    // after the throttle delay.
                    PropagateSettings();
                    Refresh();
                }
                else
                {
                    // The error is reported as an Exception published through the event aggregator
                    // rather than thrown.
                    _eventAggregator.PublishOnUIThread(new Exception(Properties.Resources.InvalidGameExecutableLocation));
                }
            }
        }

        /// <summary>
        /// Records a statistic, then opens the game's page URL, possibly rewritten onto the
        /// configured games base URL.
        /// </summary>
        public void LearnMore()
        {
            _statisticsRecorder.Record("game_page.open", _supportedApplication.GameInfo.Title);

            string appGameUrl = _supportedApplication.GameInfo.Url;
            string tobiiGamingGamesUrl = Properties.Resources.TobiiGamingGamesUrl;
            string url = appGameUrl;

            // Rewriting is only tried when a base URL is configured and the game URL does not
            // already contain it.
            if (tobiiGamingGamesUrl.IsNotNullAndNotEmpty() && !appGameUrl.Contains(tobiiGamingGamesUrl))
            {
                // This makes the comparison by dissecting the urls and not checking for exact string match.
                // This is because they should count as the same url even if one of them ends with a '/' and the other one does not.

                // Split the URLs on '/' and remove empty parts
                List<string> appGameParts = appGameUrl.Split('/').ToList();
                appGameParts.RemoveAll(s => s.IsEmpty());

                List<string> tobiiGamingGamesParts = tobiiGamingGamesUrl.Split('/').ToList();
                tobiiGamingGamesParts.RemoveAll(s => s.IsEmpty());

                int mismatchCount = 0; 

                // Parts are compared only when both URLs split into the same number of non-empty
                // segments; otherwise mismatchCount stays 0 and the URL is left unchanged.
                if (appGameParts.Count == tobiiGamingGamesParts.Count)
                {
                    for (int i = 0; i < tobiiGamingGamesParts.Count; i++)
                    {
                        if (!tobiiGamingGamesParts[i].Equals(appGameParts[i], StringComparison.OrdinalIgnoreCase))
                        {
                            mismatchCount++;
                            // Removing the differing part and stepping i back makes the next pass
                            // compare the following base part at this same index.
                            tobiiGamingGamesParts.RemoveAt(i);
                            i--;
                        }
                    }
                }

                // Only one different part between configured base url and app game url - continue construct game url
                if (mismatchCount == 1)
                {
                    url = $"{tobiiGamingGamesUrl}{(tobiiGamingGamesUrl.Last() != '/' ? "/" : "")}{appGameParts.Last()}";
                }
            }
            
            _showUserInfo.Show(url);
        }

        public void GoToGameStoreUrl()
        {
            if(!string.IsNullOrEmpty(_supportedApplication.GameInfo?.StoreUrl))
            {
                _showUserInfo.Show(_supportedApplication.GameInfo?.StoreUrl);
            }
        }

        /// <summary>
        /// Horizon devices use their own description text, so both this and
        /// GameDescriptionCollection are re-notified when the tracker capability changes.
        /// </summary>
        public bool GameDescriptionExists =>
            !_trackerStatusAdapter.TrackerStatus.Capability.IsHorizonDevice
                ? _supportedApplication.GameInfo.Description.IsNotNullAndNotEmpty()
                : _supportedApplication.GameInfo.DescriptionHorizon.IsNotNullAndNotEmpty();

        public List<string> GameDescriptionCollection
        {
            get
            {
                var description = _trackerStatusAdapter.TrackerStatus.Capability.IsHorizonDevice
                    ? _supportedApplication.GameInfo.DescriptionHorizon
                    : _supportedApplication.GameInfo.Description;

                // Carriage returns are stripped before splitting, so "a\r\nb" gives ["a", "b"]; a
                // null description gives an empty list.
                return description?.Replace("\r", string.Empty).Split('\n').ToList()
                       ?? new List<string>();
            }
        }

        /// <summary>
        /// With no GameInfo the lifted comparison is null &gt; 0, which is false.
        /// </summary>
        public bool ValidId => _supportedApplication.GameInfo?.Id.Value > 0;

        protected override void OnDeactivate(bool close)
        {
            // Flushes a pending change synchronously before the screen goes inactive, independent
            // of the throttle.
            if (_settingsChanged)
                PropagateSettings();

            base.OnDeactivate(close);

            if (_statusReporter != null)
            {
                _statusReporter.Shutdown();
                _statusReporter = null;
            }

            Unsubscribe();

        }

        /// <summary>
        /// Snapshots the current settings and dispatches them only if the feature settings, enabled
        /// flag or executable paths differ from the last recorded snapshot; the dispatch happens
        /// outside the lock.
        /// </summary>
        private void PropagateSettings()
        {
            var updateMessage = false;

            GameSettings gameSettings;
            lock (_propagateSettingsLock)
            {
                // Cleared first, so a change made while this runs sets the flag again and stays
                // pending.
                _settingsChanged = false;
                gameSettings = _supportedApplication.GetGameSettings();
                if (_lastPropagatedGameSettings == null || !gameSettings.AreFeatureSettingsEqual(_lastPropagatedGameSettings.FeatureSettings)
                    || gameSettings.IsEnabled != _lastPropagatedGameSettings.IsEnabled
                    || !gameSettings.GameExecutablePaths.SequenceEqual(_lastPropagatedGameSettings.GameExecutablePaths))
                {
                    updateMessage = true; // Send update only if any feature or game setting has changed.
                }

                // Recorded even when unchanged, so the next comparison runs against the latest
                // snapshot.
                _lastPropagatedGameSettings = gameSettings;
            }

            if (updateMessage)
            {
                _messageDispatcher.DispatchMessage(new Message.UpdateSettingsFromLegacy(gameSettings));
            }
        }

        public bool HasRealFeatures => !(_supportedApplication is SourceIntegrationSupportedApplication);

        private void HandleProcessStopped(object sender, ProcessStoppedEventArgs processStoppedEventArgs)
        {
            // Process names are matched case-insensitively; with no process names the game never
            // matches and nothing is refreshed.
            if (_supportedApplication.ProcessNames?.Contains(processStoppedEventArgs.ProcessInfo.Name, StringComparer.OrdinalIgnoreCase) == true)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Only changes that can be saved are propagated, but the view refreshes in every case.
        /// </summary>
        private void SupportedApplicationOnUserDataChanged(bool canSave)
        {
            if (canSave)
            {
                OnSettingChanged();
            }
            
            Refresh();
        }

        private void OnSettingChanged()
        {
            _settingsChanged = true;
            _propagateSettingsThrottle.Invoke();
        }

        /// <summary>
        /// Each call attaches new handlers and creates new profile and toast view models;
        /// Unsubscribe is the matching teardown.
        /// </summary>
        private void Subscribe()
        {
            _eventAggregator.Subscribe(this);
            if (_processEventSource != null)
                _processEventSource.ProcessStopped += HandleProcessStopped;

            if (_supportedApplication != null)
            {
                // Follows only the settings entry for this game's id; states without one are
                // filtered out, and repeated equal settings are dropped by DistinctUntilChanged.
                _subscription = _stateSubject.States
                    .SelectNotNull(s =>
                    {
                        if (!s.GameSettings.TryGetValue(_supportedApplication.GameInfo.Id, out GameSettings gameSettings))
                        {
                            return null;
                        }

                        return gameSettings;
                    })
                    .DistinctUntilChanged()
                    .Subscribe(settings =>
                    {
                        // Uses the same three-part comparison as PropagateSettings; recording
                        // incoming settings as last propagated means a later propagation that
                        // yields equal settings does not send them back.
                        if (_lastPropagatedGameSettings == null || !settings.AreFeatureSettingsEqual(_lastPropagatedGameSettings.FeatureSettings)
                            || settings.IsEnabled != _lastPropagatedGameSettings.IsEnabled
                            || !settings.GameExecutablePaths.SequenceEqual(_lastPropagatedGameSettings.GameExecutablePaths))
                        {
                            _lastPropagatedGameSettings = settings;

                            _supportedApplication.OnGameSettingsLoaded(settings);
                        }
                    });

                _supportedApplication.UserDataChanged += SupportedApplicationOnUserDataChanged;

                ProfileListViewModel = _userInterface.GetProfileList(_supportedApplication.GameInfo.Id);
                ToastViewModel = _userInterface.GetToast(_supportedApplication.GameInfo.Id);
                // These properties have private setters that raise no notification, so the view is
                // told explicitly after they are replaced.
                NotifyOfPropertyChange(nameof(ProfileListViewModel));
                NotifyOfPropertyChange(nameof(ToastViewModel));
            }

            _trackerStatusAdapter.TrackerCapabilityChanged += TrackerCapabilityChanged;
        }

        /// <summary>
        /// Only the description properties depend on tracker capability, so only they are
        /// re-notified.
        /// </summary>
        private void TrackerCapabilityChanged(TrackerCapability capability)
        {
            NotifyOfPropertyChange(nameof(GameDescriptionCollection));
            NotifyOfPropertyChange(nameof(GameDescriptionExists));
        }

        /// <summary>
        /// Reverses Subscribe: detaches handlers, disposes the stream subscription and the profile
        /// and toast view models, and clears them so a later Subscribe starts fresh.
        /// </summary>
        private void Unsubscribe()
        {
            _trackerStatusAdapter.TrackerCapabilityChanged -= TrackerCapabilityChanged;
            if (_supportedApplication != null)
            {
                ToastViewModel?.Dispose();
                ToastViewModel = null;
                ProfileListViewModel?.Dispose();
                ProfileListViewModel = null;
                _supportedApplication.UserDataChanged -= SupportedApplicationOnUserDataChanged;
                _subscription?.Dispose();
                _subscription = null;
            }

            if (_processEventSource.IsNotNull())
                _processEventSource.ProcessStopped -= HandleProcessStopped;

            _eventAggregator?.Unsubscribe(this);
        }

        /// <summary>
        /// Runs Unsubscribe when the object is finalized, in case deactivation never happened.
        /// </summary>
        ~SupportedApplicationViewModel()
        {
            Unsubscribe();
        }

        /// <summary>
        /// Creates a view model from only the application; every other constructor argument comes
        /// from whoever provides the factory.
        /// </summary>
        public delegate SupportedApplicationViewModel Factory(ISupportedApplication supportedApplication);
    }
}
