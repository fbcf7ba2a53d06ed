/*
 * Provides one facet of the game filter panel. The values a selector returns for the games that
 * pass every other filter become items, one per distinct value, each counting how often its value
 * occurs. A filtered, sorted view over the items hides those neither enabled nor counted, and
 * Filters caps what is shown at 15. Enabling an item calls SelectFilter, which publishes the
 * enabled names on the UI thread and reapplies the view. Until RefreshGames has run, the list of
 * values is empty, so there are no items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Caliburn.Micro;
using Tobii.GameHub.Domain.Filtering;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Domain.Utils;
using Tobii.GameHub.Messages;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.ViewModels
{
    public class GameFilterListViewModel : Conductor<GameFilterItemViewModel>.Collection.AllActive
    {
        private const int AmountOfItemsShown = 15;

        private readonly IEventAggregator _eventAggregator;
        private readonly GameFilterItemViewModel.Factory _gameFilterItemViewModelFactory;
        private readonly IGameFilter[] _otherFilters;
        private readonly ICollectionView _filters;
        private readonly Func<GameInfo, IEnumerable<string>> _selectFilterProperty;
        private IEnumerable<GameInfo> _games;

        public GameFilterListViewModel(
            IEventAggregator eventAggregator,
            GameFilterItemViewModel.Factory gameFilterItemViewModelFactory, 
            string header, 
            bool startExpanded, 
            IGameFilter[] otherFilters,
            Func<GameInfo, IEnumerable<string>> selectFilterProperty)
        {
            _eventAggregator = eventAggregator;
            _gameFilterItemViewModelFactory = gameFilterItemViewModelFactory;
            _otherFilters = otherFilters;
            _selectFilterProperty = selectFilterProperty;
            _filters = CollectionViewSource.GetDefaultView(Items);
            // An unchecked item with Count 0 is hidden, but an enabled item stays visible even
            // when its count drops to 0.
            _filters.Filter = o => o is GameFilterItemViewModel g && (g.Enabled || g.Count > 0);
            // Sort order: enabled first, then by count descending, then by name; enabled RPG (2),
            // Action (5) and Puzzle (5) list as RPG, Action, Puzzle.
            _filters.SortDescriptions.Add(new SortDescription("Enabled", ListSortDirection.Descending));
            _filters.SortDescriptions.Add(new SortDescription("Count", ListSortDirection.Descending));
            _filters.SortDescriptions.Add(new SortDescription("ItemName", ListSortDirection.Ascending));

            Filters = new LimitedCollectionView<ICollectionView, GameFilterItemViewModel>(_filters, AmountOfItemsShown);
            Header = header;
            StartExpanded = startExpanded;
        }

        public ILimitedCollectionView<GameFilterItemViewModel> Filters { get; }
        public string Header { get; }
        public bool StartExpanded { get; }

        public void SelectFilter()
        {
            var selectedFilters = Items.Where(i => i.Enabled).Select(i => i.ItemName).ToList();
            _eventAggregator.PublishOnUIThread(new GameFilterMessage(this, selectedFilters));
            // Reapplies the filter and sort so the changed Enabled value moves the item to its
            // place.
            RefreshFilters();
        }

        public void RefreshGames(IEnumerable<ISupportedApplication> supportedApplications)
        {
            // Stored as a deferred query over the given sequence, so it is evaluated again on
            // every GetFilterStrings call.
            _games = supportedApplications.Select(s => s.GameInfo);
            // Rebuilding discards the previous items, including which of them were enabled.
            Items.Clear();
            Items.AddRange(
                GetFilterStrings()
                    .Distinct()
                    .Select(f => _gameFilterItemViewModelFactory(f, SelectFilter)));
            RefreshCounts();
        }

        public void RefreshCounts()
        {
            var filters = GetFilterStrings();
            foreach (var gameFilterItem in Items)
            {
                // Counts occurrences in the flattened list, so a value repeated within one game's
                // values counts more than once.
                gameFilterItem.Count = filters.Count(s => gameFilterItem.ItemName == s);
            }
            RefreshFilters();
        }

        public void Clear()
        {
            foreach (var item in Items)
            {
                item.Clear();
            }
            // Publishes once after all items are cleared, instead of once per item.
            SelectFilter();
        }

        private void RefreshFilters()
        {
            _filters.Refresh();
        }

        /// <summary>
        /// Keeps a game only if every other filter accepts it; with an empty filter array, All is
        /// true and every game passes. A null _games gives an empty list.
        /// </summary>
        private List<string> GetFilterStrings() => _games?.Where(g => _otherFilters.All(f => f.Filter(g)))
            .SelectMany(_selectFilterProperty)?.ToList() ?? Enumerable.Empty<string>().ToList();

        public delegate GameFilterListViewModel Factory(string header, bool startExpanded, IGameFilter[] otherFilters, Func<GameInfo, IEnumerable<string>> selectFilterProperty);
    }
}
