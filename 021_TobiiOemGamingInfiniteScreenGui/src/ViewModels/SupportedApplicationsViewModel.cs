/*
 * Presents the game hub's supported applications as an all-games list, an installed-games list and
 * one detail view model per game, with one detail shown at a time. The lists are built
 * asynchronously after construction, so they stay null until the hub reports that its data is
 * ready. Selecting a game in either list finds its detail item and activates it. NoItemSelected
 * hides the selection without removing the active item. Search text filters the detail items by
 * name. Event aggregator messages clear the selection or rebuild the installed list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Data;
using Caliburn.Micro;
using Tobii.Common.Logging;
using Tobii.Oem.Gaming.Common.Extensions;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.Messages;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.Properties;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Helpers;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels
{    
    public class SupportedApplicationsViewModel : Conductor<SupportedApplicationDetailedViewModel>.Collection.OneActive,
        IMainScreenViewModelItem,
        IHandle<DeactivateMessage>,
        IHandle<GameSettingsChangedMessage>
    {
        private readonly Func<ISupportedApplication, SupportedApplicationDetailedViewModel> _supportedApplicationDetailedViewModelFactory;
        private readonly IEventAggregator _eventAggregator;
        private string _searchString;
        /// <summary>
        /// Starts true, so both selection getters return null until a game has been activated.
        /// </summary>
        private bool _noItemSelected = true;

        public bool NoItemSelected
        {
            get { return _noItemSelected; }
            set
            {
                _noItemSelected = value;
                NotifyOfPropertyChange(() => NoItemSelected);
            }
        }

        public string SearchString
        {
            get { return _searchString; }
            set
            {
                _searchString = value;
                // The filter is assigned again on every change; Contains reads the current
                // SearchString, and an empty string matches every item.
                CollectionViewSource.GetDefaultView(Items).Filter = Contains;
                // A null property name notifies the view that every property changed.
                NotifyOfPropertyChange(null);
            }
        }

        public string Icon
        {
            get { return "GamesTabIcon"; }
        }

        public event EventHandler SelectedGameChanged;

        // Installed game list
        public BindableCollection<ISupportedApplication> InstalledGames { get; private set; }
        public ISupportedApplication SelectedInstalledGame
        {
            get
            {
                // An uninstalled game can be active; returning null then leaves the installed list
                // with no highlighted row.
                if (NoItemSelected || ActiveItem == null || !InstalledGames.Contains(ActiveItem.Game))
                {
                    return null;
                }

                return ActiveItem.Game;
            }
            set
            {
                // setting selected item for installed games sets it for all games also
                SelectedAllGame = value;                               
            }
        }

        // All game list
        public BindableCollection<ISupportedApplication> AllGames { get; private set; }
        public ISupportedApplication SelectedAllGame
        {
            get { return NoItemSelected ? null : ActiveItem?.Game; }
            set
            {
                // Clearing is only needed when an item is active.
                if (value == null && ActiveItem == null)
                {
                    return;
                }

                SupportedApplicationDetailedViewModel newActiveItem = null;
                if (value != null)
                {
                    newActiveItem = Items.FirstOrDefault(i => i.Game == value);
                    // When the binding writes back the game that is already shown, this stops
                    // repeated notifications and SelectedGameChanged. It also returns when a game
                    // with no detail item is set while nothing is active.
                    if (ActiveItem == newActiveItem && NoItemSelected == (newActiveItem == null))
                    {
                        return;
                    }
                }

                // A null value, or a game with no detail item, marks the selection empty but
                // leaves ActiveItem in place, so both getters return null.
                NoItemSelected = newActiveItem == null;

                if (newActiveItem != null)
                {
                    // The overridden ActivateItem also clears the search and notifies all
                    // properties.
                    ActivateItem(newActiveItem);
                }

                NotifyOfPropertyChange(() => SelectedAllGame);
                NotifyOfPropertyChange(() => SelectedInstalledGame);
                SelectedGameChanged?.Invoke(this, new EventArgs());
            }
        }

        public SupportedApplicationsViewModel(IGameHub gameHub,
            Func<ISupportedApplication, SupportedApplicationDetailedViewModel> supportedApplicationDetailedViewModelFactory, IEventAggregator eventAggregator)
        {
            _supportedApplicationDetailedViewModelFactory = supportedApplicationDetailedViewModelFactory;
            _eventAggregator = eventAggregator;
            _eventAggregator.Subscribe(this);

            DisplayName = Resources.GameTab;

            // Not awaited: the constructor returns before the lists exist, so AllGames,
            // InstalledGames and Items stay empty or null until the hub finishes.
            InitializeGameListAsync(gameHub);
        }

        public event Action GameListsUpdated;

        private async void InitializeGameListAsync(IGameHub gameHub)
        {
            // calling Task.Wait causes deadlock
            await gameHub.WaitForDataInitializedAsync();

            // One snapshot feeds both AllGames and Items, so every listed game has a detail item.
            var supportedApplicationsCache = gameHub.SupportedApplications.ToArray();
            AllGames = new BindableCollection<ISupportedApplication>(supportedApplicationsCache);
            GameListsUpdated?.Invoke();
            InstalledGames = new BindableCollection<ISupportedApplication>();
            ((ListCollectionView)CollectionViewSource.GetDefaultView(InstalledGames)).CustomSort =
                new SupportedApplicationTitleComparer();
            // Ensure list is sorted initially by title.
            ((ListCollectionView)CollectionViewSource.GetDefaultView(AllGames)).CustomSort =
                new SupportedApplicationTitleComparer();

            // Fills InstalledGames from AllGames, since the new collection starts empty.
            UpdateInstalledGameList();
            
            // Creates one detail view model per game through the factory, ordered by title with
            // SupportedApplicationComparer.
            Items.AddRange(supportedApplicationsCache.OrderBy(g => g.Title, new SupportedApplicationComparer()).Select(_supportedApplicationDetailedViewModelFactory));
            // Notifies all properties so bindings pick up the newly assigned collections.
            Refresh();
        }

        public override void ActivateItem(SupportedApplicationDetailedViewModel item)
        {
            if (item.IsNotNull())
            {
                // Clearing the search removes the filter, so the activated item cannot be hidden
                // by it.
                if (!string.IsNullOrEmpty(SearchString))
                {
                    SearchString = "";
                }

                base.ActivateItem(item);
                item.Refresh();
                NoItemSelected = false;
            }

            // Runs even for a null item, which refreshes bindings without changing the selection.
            NotifyOfPropertyChange(null);
        }

        public void OnGazeActivated(SupportedApplicationDetailedViewModel viewModel)
        {
            // Calls the base method directly, so the search text and NoItemSelected stay unchanged
            // and no extra notifications are raised.
            base.ActivateItem(viewModel);
        }

        public void Handle(DeactivateMessage message)
        {
            // The item stays in Items and as ActiveItem; the lists read their selection (SelectedAllGame) again, now none.
            DeactivateItem(ActiveItem, false);
            NoItemSelected = true;
            NotifyOfPropertyChange(null);
        }

        public void Handle(GameSettingsChangedMessage message)
        {
            // A settings message can arrive before initialization has created the lists.
            if (InstalledGames == null)
            {
                return;
            }

            UpdateInstalledGameList();
        }

        private void UpdateInstalledGameList()
        {
            this.LogInfo("updating the installed game list");
            // Removed items.
            var itemsToRemove = InstalledGames
                .Where(g => !g.IsInstalled)
                .ToList();

            // Added items.
            var itemsToAdd = AllGames
                .Where(g => g.IsInstalled)
                .Except(InstalledGames);

            // itemsToAdd is a deferred query, so it is evaluated here for the log and again by
            // AddRange.
            this.LogInfo($"Games to add: [{string.Join(",", itemsToAdd.Select(g => g.Title))}]");
            this.LogInfo($"Games to remove: [{string.Join(",", itemsToRemove.Select(g => g.Title))}]");

            // Removes first to avoid removing recently added.
            InstalledGames.RemoveRange(itemsToRemove);
            InstalledGames.AddRange(itemsToAdd);
            GameListsUpdated?.Invoke();
        }

        /// <summary>
        /// Case-insensitive substring match on the game name; for example, a search for "ab" keeps
        /// a game named "Cabin".
        /// </summary>
        private bool Contains(object supportedApplication)
        {
            var app = (SupportedApplicationDetailedViewModel) supportedApplication;
            return (app.GameName).ToLower().Contains(SearchString.ToLower());
        }

        internal void BrowseForGameExecutable(ISupportedApplication application)
        {
            // Does nothing when no detail item exists for the application.
            var item = Items.FirstOrDefault(i => i.Game == application);
            item?.BrowseForSupportedApplicationExecutableButton();
        }
    }
}
