/*
 * Wraps one supported application as a selectable list item. Game info is copied at construction
 * and exposes the display fields, with genres joined once. While the item is active it listens to
 * the application's process-running event, subscribing on activate and unsubscribing on
 * deactivate, and turns each event into change notifications. The factory delegate lets callers
 * create items from an application while the toggle comes from injection.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using Tobii.GameHub.Core.FeatureToggles.Toggles;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Domain.Interfaces;

namespace Tobii.GameHub.ViewModels
{
    public class GameItemViewModel : Screen
    {
        private readonly InstallAllGamesFeatureToggle _installAllGamesFeature;
        private readonly ISupportedApplication _supportedApplication;
        private bool _isSelected;

        public GameItemViewModel(ISupportedApplication supportedApplication, InstallAllGamesFeatureToggle installAllGamesFeature)
        {
            _installAllGamesFeature = installAllGamesFeature;
            _supportedApplication = supportedApplication;
            GameInfo = supportedApplication.GameInfo;
            // For example, genres ["Action", "RPG"] give "Action, RPG". The string is built once,
            // so later changes to Genres are not reflected.
            Genre = string.Join(", ", GameInfo.Genres);
        }

        public GameInfo GameInfo { get; }

        public string Title => GameInfo.Title;

        public string CoverImagePath => GameInfo.CoverImageUrl;

        public int Ranking => GameInfo.Ranking;

        public DateTimeOffset? PublishedDate => GameInfo.ReleaseDate;

        public string Genre { get; }

        /// <summary>
        /// With the install-all toggle on, every item reports itself as installed.
        /// </summary>
        public bool IsGameInstalled => _supportedApplication.IsInstalled || _installAllGamesFeature.Enabled;

        public bool IsGameRunning => _supportedApplication.IsActivated;

        /// <summary>
        /// Depends on two inputs, so the IsSelected setter and the running-changed handler both
        /// raise its notification.
        /// </summary>
        public bool ShowFolderIcon => IsSelected && !IsGameRunning;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Set returns true only when the value actually changed, so the dependent
                // notification fires only then.
                if (Set(ref _isSelected, value))
                {
                    NotifyOfPropertyChange(nameof(ShowFolderIcon));
                }
            }
        }
        
        protected override void OnActivate()
        {
            base.OnActivate();
            _supportedApplication.IsProcessRunningChanged += SupportedApplicationIsRunningChanged;
        }

        protected override void OnDeactivate(bool close)
        {
            // Unsubscribing here means an inactive item receives no running-state events and is
            // not kept referenced by the application's event.
            _supportedApplication.IsProcessRunningChanged -= SupportedApplicationIsRunningChanged;
            base.OnDeactivate(close);
        }

        private void SupportedApplicationIsRunningChanged()
        {
            NotifyOfPropertyChange(nameof(IsGameRunning));
            NotifyOfPropertyChange(nameof(ShowFolderIcon));
        }

        public delegate GameItemViewModel Factory(ISupportedApplication supportedApplication);
    }
}
