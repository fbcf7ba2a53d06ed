/*
 * Drives the games tab as a conductor that keeps the search bar, the installed list, the full game
 * list, the sort list and the genre and feature filter lists all active. Five filter objects are
 * created once and shared by reference among the lists. Searches, filter choices and tracker
 * capability changes change a filter's state, then call RefreshGames or RefreshCounts to reach the
 * screen. UpdateGameListAsync reloads the repository and pushes the game set into every list.
 * Selecting a game opens its detail view and hides the filter section.
 */
namespace Tobii.GameHub.ViewModels
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using AbreVinci.Embryo.App;
    using Caliburn.Micro;
    using Tobii.GameHub.Core;
    using Tobii.GameHub.Core.FeatureToggles.Toggles;
    using Tobii.GameHub.Domain;
    using Tobii.GameHub.Domain.Filtering;
    using Tobii.GameHub.Domain.Interfaces;
    using Tobii.GameHub.Messages;
    using Tobii.GameHub.Next.Core;
    using Message = Tobii.GameHub.Next.Core.Message;
    using Tobii.GameHub.Next.Infrastructure.Statistics;
    using Tobii.GameHub.Services;
    using System.Collections.Generic;
    using Tobii.GameHub.Next.Core.Model;
    using Tobii.GameHub.Domain.NextAdapters;

    public class GamesTabViewModel : Conductor<Screen>.Collection.AllActive, IHandle<SelectGameMessage>, IHandle<SearchBarMessage>,
            IHandle<GameFilterMessage>, IHandle<SortGamesMessage>, IRunAtStartup
    {
        private readonly ISupportedApplicationRepository _supportedApplicationsRepository;
        private readonly SupportedApplicationViewModel.Factory _supportedApplicationViewModelFactory;
        private readonly IStatisticsRecorder _statisticsRecorder;
        private readonly IDispatcher _dispatcher;
        private readonly IShowUserInfo _showUserInfo;
        private readonly InstallAllGamesFeatureToggle _installAllGamesFeatureToggle;
        private readonly IMessageDispatcher<Message> _messageDispatcher;

        private readonly GenreGameFilter _genreFilter;
        private readonly FeatureGameFilter _featureFilter;
        private readonly SearchGameFilter _searchFilter;
        private readonly TrackerGameFilter _trackerFilter;
        private readonly FreeGameFilter _freeGameFilter;

        private bool _scanningForGames;

        /// <summary>
        /// Minimum duration of a user-started scan: a refresh that takes 300 ms still shows the
        /// scanning state for about 1600 ms.
        /// </summary>
        private const int MinimumUxScanTimeMs = 1600;

        public GamesTabViewModel(
                ISupportedApplicationRepository supportedApplicationsRepository,
                SupportedApplicationViewModel.Factory supportedApplicationViewModelFactory,
                GameListViewModel.Factory gameListViewModelFactory,
                GameFilterListViewModel.Factory gameFilterListViewModelFactory,
                IStatisticsRecorder statisticsRecorder,
                ITrackerStatusAdapter trackerStatusAdapter,
                IDispatcher dispatcher,
                IEventAggregator eventAggregator,
                IShowUserInfo showUserInfo,
                SearchBarViewModel.Factory searchBarViewModelFactory,
                SortListViewModel sortListViewModel,
                InstallAllGamesFeatureToggle installAllGamesFeatureToggle,
                IMessageDispatcher<Message> messageDispatcher)
        {
            eventAggregator.Subscribe(this);

            _showUserInfo = showUserInfo;
            _installAllGamesFeatureToggle = installAllGamesFeatureToggle;
            _messageDispatcher = messageDispatcher;
            _supportedApplicationsRepository = supportedApplicationsRepository;
            _supportedApplicationViewModelFactory = supportedApplicationViewModelFactory;
            _statisticsRecorder = statisticsRecorder;
            _dispatcher = dispatcher;

            SearchBar = searchBarViewModelFactory(Properties.Resources.SearchDescription);
            SortList = sortListViewModel;

            _genreFilter = new GenreGameFilter();
            _featureFilter = new FeatureGameFilter();
            _searchFilter = new SearchGameFilter();
            _trackerFilter = new TrackerGameFilter();
            _freeGameFilter = new FreeGameFilter();

            trackerStatusAdapter.TrackerCapabilityChanged += TrackerCapabilityChanged;

            // No game is selected during construction, so the filter section starts visible.
            _filtersSectionVisible = _selectedGame == null;

            // The installed list is filtered only by tracker capability, so search, genre, feature
            // and free filters never hide installed games.
            InstalledGameList = gameListViewModelFactory(
                    Properties.Resources.MyInstalledGames,
                    Properties.Resources.NoGamesAddedYet,
                    new IGameFilter[] { _trackerFilter });
            GameList = gameListViewModelFactory(Properties.Resources.AllGames, Properties.Resources.NoGamesFound,
                    new IGameFilter[] { _searchFilter, _trackerFilter, _genreFilter, _featureFilter, _freeGameFilter });

            Items.Add(SearchBar);
            Items.Add(InstalledGameList);
            Items.Add(GameList);
            Items.Add(SortList);

            SortList.SelectedSortOrder = GameSortOrder.Featured;
            // GameList must exist before this call, since ResetGallery sets its page size.
            ResetGallery();
            // Each filter list gets every shared filter except its own, so its counts are computed
            // under the other active filters: the genre list leaves out the genre filter and the
            // feature list leaves out the feature filter.
            GenreFilters = gameFilterListViewModelFactory(
                    Properties.Resources.Genres,
                    true,
                    new IGameFilter[] { _searchFilter, _trackerFilter, _freeGameFilter, _featureFilter },
                    game => game.Genres);
            FeatureFilters = gameFilterListViewModelFactory(
                    Properties.Resources.ImmersiveFeatures,
                    false,
                    new IGameFilter[] { _searchFilter, _trackerFilter, _freeGameFilter, _genreFilter },
                    game => game.Features);

            Items.Add(GenreFilters);
            Items.Add(FeatureFilters);
        }

        public SearchBarViewModel SearchBar { get; }
        public SortListViewModel SortList { get; }
        public GameListViewModel InstalledGameList { get; }
        public GameListViewModel GameList { get; }
        public GameFilterListViewModel GenreFilters { get; }
        public GameFilterListViewModel FeatureFilters { get; }

        private SupportedApplicationViewModel _selectedGame;

        public SupportedApplicationViewModel SelectedGame
        {
            get { return _selectedGame; }
            set
            {
                // Only a different instance replaces the selection: the old detail view is closed
                // before the new one is activated, and assigning null just closes the old one.
                if (!ReferenceEquals(value, _selectedGame))
                {
                    _selectedGame?.TryClose();
                    _selectedGame = value;

                    if (_selectedGame != null)
                    {
                        ActivateItem(_selectedGame);
                    }

                    NotifyOfPropertyChange(nameof(SelectedGame));
                }
            }
        }

        public bool ScanningForGames
        {
            get { return _scanningForGames; }
            set { Set(ref _scanningForGames, value); }
        }

        public void BannerClicked()
        {
            _showUserInfo.Show(Tobii.GameHub.Properties.Resources.SyraVioGettingStartedUrl);
        }

        public async Task ScanForGames()
        {
            // If we use this action as a refresh button, add a minimum time for the UX so the user feels
            // the scan is happening, as it is usually too fast
            await UpdateGameListAsync(MinimumUxScanTimeMs);
        }

        private bool _filtersSectionVisible;

        public bool FiltersSectionVisible
        {
            get { return _filtersSectionVisible; }
            private set { Set(ref _filtersSectionVisible, value); }
        }

        private bool _freeGamesFilterVisible;

        public bool FreeGamesFilterVisible
        {
            get { return _freeGamesFilterVisible; }
            private set { Set(ref _freeGamesFilterVisible, value); }
        }

        public bool FreeGamesFilterEnabled
        {
            get { return _freeGameFilter.Enabled; }
            set
            {
                // Toggling refreshes only the full list and the two count lists, because the
                // installed list does not use the free filter; no property change is raised here
                // and the gallery is not reset.
                _freeGameFilter.Enabled = value;
                GameList.RefreshGames();
                GenreFilters?.RefreshCounts();
                FeatureFilters?.RefreshCounts();
            }
        }

        public void ClearFilters()
        {
            // Resets the shared filter state and both filter list views; the free checkbox binding
            // is notified by hand because its value lives in the filter object.
            _genreFilter.Genres = new List<string>();
            _featureFilter.Features = new List<string>();
            _freeGameFilter.Enabled = false;

            GenreFilters.Clear();
            FeatureFilters.Clear();
            NotifyOfPropertyChange(nameof(FreeGamesFilterEnabled));
        }

        /// <summary>
        /// Will make more games available to show.
        /// </summary>
        public void GalleryLoadMore()
        {
            // Each call adds another page of 15, so after a reset two calls allow 45 games.
            GameList.Games.MaxCount += 15;
            ShowBackToTop = true;
        }

        /// <summary>
        /// Will request a move for the gallery back to the top.
        /// Note: This will only visually request a scroll, it will not actually modify the gallery!
        /// </summary>
        public void GalleryMoveToTop()
        {
            RequestScrollToTop = true;
        }

        private bool _requestScrollToTop;
        public bool RequestScrollToTop
        {
            get { return _requestScrollToTop; }
            set { Set(ref _requestScrollToTop, value); }
        }

        private bool _showBackToTop;
        public bool ShowBackToTop
        {
            get { return _showBackToTop; }
            set { Set(ref _showBackToTop, value); }
        }

        private void ResetGallery()
        {
            // Returns to the first page of 15 games, requests a scroll to the top and hides the
            // back-to-top button; called after searches, filter selections, tracker changes and
            // list reloads.
            GameList.Games.MaxCount = 15;
            GalleryMoveToTop();
            ShowBackToTop = false;
        }

        public async Task UpdateGameListAsync(int minTimeMs = 0)
        {
            // ScanningForGames stays true from the start of the refresh until the statistics are
            // recorded.
            ScanningForGames = true;

            // Waits for the repository refresh and the delay together, so the wait is the longer
            // of the two; with the default of 0 it is just the refresh.
            await Task.WhenAll(
                _supportedApplicationsRepository.RefreshAsync(),
                Task.Delay(minTimeMs));

            // Materialised once, so every list below receives the same snapshot.
            var allGames = _supportedApplicationsRepository.GetAll().ToList();

            UpdateFreeGamesFilterVisibility(allGames);

            // List updates run through the dispatcher; the installed list takes games that are
            // detected or, with the install-all toggle on, every game.
            _dispatcher.Invoke(() =>
            {
                GenreFilters?.RefreshGames(allGames);
                FeatureFilters?.RefreshGames(allGames);
                InstalledGameList.SetGames(
                    allGames.Where(g => g.IsInstalled || _installAllGamesFeatureToggle.Enabled));
                GameList.SetGames(allGames);
                ResetGallery();
            });

            LogNumberOfInstalledGames();

            ScanningForGames = false;
        }

        private void UpdateFreeGamesFilterVisibility(IEnumerable<ISupportedApplication> allGames)
        {
            // A separate, enabled filter tests each game, so visibility depends on whether any
            // game passes the free filter and not on the user's current checkbox state.
            var enabledFreeGamesFilter = new FreeGameFilter { Enabled = true };
            FreeGamesFilterVisible = allGames.Any(g => enabledFreeGamesFilter.Filter(g.GameInfo));
        }

        public void GamePathButton(GameItemViewModel gameItemViewModel)
        {
            // Acts only when the clicked item is the game whose detail view is open, and delegates
            // to that view's browse action.
            if (SelectedGame?.Game?.GameInfo.Id == gameItemViewModel.GameInfo.Id)
            {
                SelectedGame.BrowseForGame();
            }
        }

        private void LogNumberOfInstalledGames()
        {
            // Counts come from a fresh GetAll and include only games reported as installed,
            // ignoring the install-all toggle; each type's count is recorded as a string.
            var installedGames = _supportedApplicationsRepository.GetAll().Where(o => o.IsInstalled).ToList();
            _statisticsRecorder.Record("game_count.ise", installedGames.OfType<Tobii.GameHub.Domain.SupportedHid.SupportedHidApplication>().Count().ToString());
            _statisticsRecorder.Record("game_count.unity", installedGames.OfType<Tobii.GameHub.Domain.SupportedUnity.SupportedUnityApplication>().Count().ToString());
            _statisticsRecorder.Record("game_count.source", installedGames.OfType<Tobii.GameHub.Domain.SourceIntegrationSupportedApplication>().Count().ToString());
        }

        private void TrackerCapabilityChanged(TrackerCapability capability)
        {
            // The filter is updated on the calling thread, while the list and count refresh is
            // queued to the dispatcher with BeginInvoke.
            _trackerFilter.TrackerCapability = capability;
            _dispatcher.BeginInvoke(() =>
            {
                InstalledGameList.RefreshGames();
                GameList.RefreshGames();

                GenreFilters?.RefreshCounts();
                FeatureFilters?.RefreshCounts();
                ResetGallery();
            });
        }

        public void Handle(SelectGameMessage message)
        {
            if (message.GameId.HasValue)
            {
                // The SelectGame message is dispatched even when no game matches the id, but the
                // detail view and filter visibility change only when one does.
                var application = _supportedApplicationsRepository.GetAll().FirstOrDefault(app => app.GameInfo.Id == message.GameId.Value);
                if (application != null)
                {
                    SelectedGame = _supportedApplicationViewModelFactory(application);
                    FiltersSectionVisible = false;
                }
                _messageDispatcher.DispatchMessage(new Message.SelectGame(message.GameId.Value));
            }
            else
            {
                // A message without an id means going back: the selection is cleared, the filters
                // return and both lists lose their selected game.
                _messageDispatcher.DispatchMessage(new Message.GoBackFromGame());
                SelectedGame = null;
                FiltersSectionVisible = true;
                InstalledGameList.SelectedGameId = null;
                GameList.SelectedGameId = null;
            }
        }

        /// <summary>
        /// Startup entry point that loads the game list without the minimum scan delay.
        /// </summary>
        public async void Run()
        {
            await UpdateGameListAsync();
        }

        public void Handle(SearchBarMessage message)
        {
            // Search terms affect only the full list and the counts; the installed list has no
            // search filter and is not refreshed.
            _searchFilter.SearchTerms = message.SearchTerms;
            GameList.RefreshGames();
            GenreFilters?.RefreshCounts();
            FeatureFilters?.RefreshCounts();
            ResetGallery();
        }

        public void Handle(GameFilterMessage message)
        {
            // The sender is identified by reference, and a change in one filter list refreshes the
            // other list's counts; a message from any other source only refreshes the full list.
            if (ReferenceEquals(message.Source, GenreFilters))
            {
                _genreFilter.Genres = message.FilterStrings;
                FeatureFilters?.RefreshCounts();
            }
            else if (ReferenceEquals(message.Source, FeatureFilters))
            {
                _featureFilter.Features = message.FilterStrings;
                GenreFilters?.RefreshCounts();
            }

            GameList.RefreshGames();
            ResetGallery();
        }

        public void Handle(SortGamesMessage message)
        {
            // Sort order is applied to the full list only.
            GameList.SetSortOrder(message.SortOrder);
        }

        /// <summary>
        /// Null unless a game is selected and reports a valid id.
        /// </summary>
        public GameId? SelectedId => (SelectedGame?.ValidId == true) ? SelectedGame.Game.GameInfo.Id : (GameId?)null;
    }
}
