/*
 * Holds a list of game items and presents them through a sorted, filtered view of Items, wrapped
 * in a limited collection view for binding. SetGames rebuilds the items from applications through
 * the item factory and reapplies filter and sort. SetSortOrder swaps the sort in one deferred
 * refresh. Selecting a game only publishes its id as a message. The filters are fixed at
 * construction, and an item is shown only when every one accepts it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Caliburn.Micro;
using Tobii.GameHub.Domain.Filtering;
using Tobii.GameHub.Domain.Utils;
using Tobii.GameHub.Messages;
using Tobii.GameHub.Next.Core.Model;
using ISupportedApplication = Tobii.GameHub.Domain.Interfaces.ISupportedApplication;

namespace Tobii.GameHub.ViewModels
{
    public class GameListViewModel : Conductor<GameItemViewModel>.Collection.AllActive
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly GameItemViewModel.Factory _gameItemViewModelFactory;
        private readonly ICollectionView _games;
        private int? _selectedGameId;

        public GameListViewModel(IEventAggregator eventAggregator,
                                 GameItemViewModel.Factory gameItemViewModelFactory,
                                 string header,
                                 string emptyText,
                                 IReadOnlyCollection<IGameFilter> filters)
        {
            _eventAggregator = eventAggregator;
            _gameItemViewModelFactory = gameItemViewModelFactory;
            // Sort and filter are attached to the default view of Items, so items added later pass
            // through them on refresh.
            _games = CollectionViewSource.GetDefaultView(Items);
            _games.SortDescriptions.Add(new SortDescription(nameof(GameItemViewModel.Title), ListSortDirection.Ascending));
            // A game is visible only if every filter accepts its info. An empty filter list makes
            // All return true, so every game is shown.
            _games.Filter = obj => obj is GameItemViewModel vm && filters.All(filter => filter.Filter(vm.GameInfo));
            Games = new LimitedCollectionView<ICollectionView, GameItemViewModel>(_games, int.MaxValue);
            Header = header;
            EmptyText = emptyText;
        }

        public int? SelectedGameId
        {
            get => _selectedGameId;
            set => Set(ref _selectedGameId, value);
        }

        public ILimitedCollectionView<GameItemViewModel> Games { get; }

        public string Header { get; }
        public string EmptyText { get; }
        
        public void SetGames(IEnumerable<ISupportedApplication> games)
        {
            // The previous items are discarded before the new ones, made by the factory, are
            // added.
            Items.Clear();
            Items.AddRange(games.Select(app => _gameItemViewModelFactory(app)));
            // The view is refreshed explicitly so the filter and sort are reapplied to the new
            // items.
            RefreshGames();
        }

        public void SetSortOrder(GameSortOrder order)
        {
            // Deferring makes the clear and the add produce one refresh when disposed, instead of
            // an unsorted intermediate refresh.
            using (_games.DeferRefresh())
            {
                _games.SortDescriptions.Clear();

                switch (order)
                {
                    case GameSortOrder.Alphabetical:
                        _games.SortDescriptions.Add(new SortDescription(nameof(GameItemViewModel.Title), ListSortDirection.Ascending));
                        break;
                    case GameSortOrder.Featured:
                        // Featured puts higher Ranking values first.
                        _games.SortDescriptions.Add(new SortDescription(nameof(GameItemViewModel.Ranking), ListSortDirection.Descending));
                        break;
                    case GameSortOrder.PublishedDateAscending:
                        _games.SortDescriptions.Add(new SortDescription(nameof(GameItemViewModel.PublishedDate), ListSortDirection.Ascending));
                        break;
                    case GameSortOrder.PublishedDateDescending:
                        _games.SortDescriptions.Add(new SortDescription(nameof(GameItemViewModel.PublishedDate), ListSortDirection.Descending));
                        break;
                    default:
                        // Any enum value not listed above throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public void SelectGame(GameItemViewModel game)
        {
            // A null game is ignored. Only the game id is published, and SelectedGameId is not
            // changed here.
            if (game != null)
            {
                _eventAggregator.PublishOnUIThread(new SelectGameMessage(game.GameInfo.Id));
            }
        }

        public void RefreshGames()
        {
            _games.Refresh();
        }

        public delegate GameListViewModel Factory(string header, string emptyText, IReadOnlyCollection<IGameFilter> filters);
    }
}
