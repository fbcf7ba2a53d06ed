/*
 * Shows one game's detail page and lets the user enable it, locate its executable and save its
 * feature settings. The constructor wraps each feature in a child view model and subscribes to
 * process-closed, user-data and prerequisite events, all of which lead to Refresh(). A status
 * reporter is created on first activation and passed this view model as its presenter. It reports
 * back through the three Handle methods, which set plain auto-properties and then call Refresh()
 * so the view re-reads them. Unsaved changes are tracked by CanSaveSettingsButton and written out
 * on deactivation.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Microsoft.Expression.Shapes;
using Microsoft.Win32;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.GameHub.Domain;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Domain.Prerequisites;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ApplicationStatusCheck;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.Messages;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Features;
using System.Windows.Interop;
using Autofac;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.Properties;
using Tobii.Oem.Gaming.Common.Extensions;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity;

#endregion

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels
{
    public class SupportedApplicationDetailedViewModel : Screen, IMainScreenViewModelItem, IDisposable, IStatusPresenter,
        IHandle<HidMapperReadyMessage>, IHandle<HidAppConfigurationFileReadyMessage>, IHandle<HidConfigurationNeededMessage>
    {
        private readonly ISupportedApplication _supportedApplication;
        private readonly IEventAggregator _eventAggregator;
        private readonly IProcessEventSource _processEventSource;
        private readonly IApplicationStatusReporterFactory _statusReporterFactory;

        /// <summary>
        /// Created lazily in OnActivate and set back to null in OnDeactivate, so it is non-null
        /// only while the screen is active.
        /// </summary>
        private IApplicationStatusReporter _statusReporter;
        /// <summary>
        /// Dirty flag for unsaved settings; Caliburn's naming convention also uses it as the guard
        /// that enables the SaveSettingsButton action.
        /// </summary>
        private bool _canSaveSettingsButton;
        private DisplayableContent _contentState;

        public IEnumerable<Features.FeatureBaseViewModel> FeatureViewModels { get; private set; }

        public SupportedApplicationDetailedViewModel(
            ISupportedApplication supportedApplication,
            IEventAggregator eventAggregator,
            IProcessEventSource processEventSource,
            IApplicationStatusReporterFactory statusReporterFactory,
            IFeatureViewModelFactory featureViewModelFactory)
        {
            _supportedApplication = supportedApplication;
            _eventAggregator = eventAggregator;
            _processEventSource = processEventSource;
            _statusReporterFactory = statusReporterFactory;

            DisplayName = _supportedApplication.Title;
            GameDescription = _supportedApplication.Description;

            // A change in any feature's settings marks the screen dirty, so it is saved on leaving.
            FeatureViewModels = (_supportedApplication.SupportedFeatures ?? Enumerable.Empty<IFeature>()).Select(featureViewModelFactory.Create).ToList();
            foreach (var featureViewModel in FeatureViewModels)
            {
                featureViewModel.PropertyChanged += HidMapperSettingsViewModelPropertyChanged;
            }

            _processEventSource.ProcessClosed += HandleProcessClosed;
            _supportedApplication.UserDataChanged += SupportedApplicationOnUserDataChanged;
            _supportedApplication.PrerequisiteStatusChanged += SupportedApplicationOnPrerequisiteStatusChanged;

            // Sets the initial Supported, NotInstalled or Unsupported state before any binding
            // reads it.
            UpdateContentState();
        }


        public bool HasFeatures
        {
            get { return FeatureViewModels.Count() > 0; }
        }

     public string Icon
        {
            get { return ""; }
        }
        public DisplayableContent ContentState
        {
            get { return _contentState; }
            set
            {
                // Notifies only on a real change, so the repeated calls from Refresh() raise no
                // redundant events.
                if (value == _contentState)
                    return;

                _contentState = value;
                NotifyOfPropertyChange(() => ContentState);
            }
        }

        /// <summary>
        /// UnsupportedApplication wins over install state: an unsupported app with no install path
        /// still shows Unsupported, not NotInstalled.
        /// </summary>
        private void UpdateContentState()
        {
            if (_supportedApplication is UnsupportedApplication)
            {
                ContentState = DisplayableContent.Unsupported;
                return;
            }

            ContentState = IsSupportedApplicationNotInstalled ? DisplayableContent.NotInstalled : DisplayableContent.Supported;
        }

        public ISupportedApplication Game => _supportedApplication;

        public bool IsGameToggleVisible
        {
            get { return HasRealFeatures && IsGameInstalled; }
        }

        public bool IsGameToggleEnabled
        {
            // A Unity-based game that is currently running cannot be toggled; any other installed
            // game can.
            get { return IsGameInstalled && IsNonUnityGameOrNotRunningUnityGame; }
        }

        public bool IsGameInstalled
        {
            get { return !_supportedApplication.InstallDirectoryPath.IsNullOrEmpty(); }
        }

        public bool IsVJoyDriverNotInstalled
        {
            // Only reported for installed games, so an uninstalled game never shows the
            // missing-vJoy state.
            get { return IsGameInstalled && Game.PrerequisiteStatus == PrerequisiteStatus.MissingPrerequisites; }
        }

        public bool GameFeatureListIsVisible
        {
            // For a supported game, this is true exactly when the settings panel is hidden, so the
            // feature list shows in its place. Unsupported apps with features always show the
            // list.
            get { return HasFeatures && (ContentState == DisplayableContent.Unsupported || !GameSettingsIsVisible); }
        }
        public bool GameSettingsIsVisible
        {
            get
            {
                // Every gate must pass: the app is supported and installed, vJoy is present, the
                // HID configuration file exists, and no blocking-HID configuration is pending.
                return HasRealFeatures &&
                       IsGameInstalled &&
                       !IsVJoyDriverNotInstalled
                       && !IsSupportedApplicationConfigurationFileMissing
                       && !IsConfigurationNeededForBlockingHid;
            }
        }

        public string GameName
        {
            get { return _supportedApplication.Title; }
        }

        public string GameDescription { get; private set; }

        public string GameExecutablePath
        {
            get { return _supportedApplication.InstallDirectoryPath; }
        }

        public string SupportedApplicationDescription
        {
            get { return _supportedApplication.Description; }
        }

        public bool IsSupportedApplicationNotInstalled
        {
            get { return _supportedApplication.InstallDirectoryPath.IsNullOrEmpty(); }
        }

        public bool IsSupportedApplicationDescriptionVisible
        {
            get { return SupportedApplicationDescription.IsNotNullAndNotEmpty(); }
        }
        /// <summary>
        /// These auto-properties raise no change notification; the Handle methods call Refresh()
        /// after setting them so bindings update.
        /// </summary>
        public bool IsSupportedApplicationHidMapperNotReady { get; set; }
        public string SupportedApplicationHidMapperNotReadyText { get; set; }
        public Uri SupportedApplicationHidMapperNotReadyHelpUrl { get; set; }
        public string SupportedApplicationHidMapperNotReadyConfigureHidDescription { get; set; }
        public string SupportedApplicationHidMapperNotReadyConfigureHidButtonTitle { get; set; }
        public string SupportedApplicationHidMapperNotReadyConfigureHidError { get; set; }

        public string PrerequisitesNote
        {
            get
            {
                var prerequisiteStatus = Game.PrerequisiteStatus;

                // Only MissingPrerequisites produces a note; every other status yields an empty
                // string.
                switch (prerequisiteStatus)
                {
                    case PrerequisiteStatus.MissingPrerequisites:
                        return Properties.Resources.ThisGameNeedsVjoyToBeInstalled;
                }

                return "";
            }
        }

        public bool IsSupportedApplicationConfigurationFileMissing { get; set; }
        public string SupportedApplicationConfigurationFileMissingMessage { get; set; }


        public bool IsConfigurationNeededForBlockingHid { get; set; }


        public bool IsSupportedApplicationEnabled
        {
            get { return _supportedApplication.IsEnabled; }
            // Any toggle, including disabling, marks the settings dirty, and Refresh()
            // re-evaluates all dependent visibility flags.
            set
            {
                _supportedApplication.IsEnabled = value;
                CanSaveSettingsButton = true;
                Refresh();
            }
        }

        public bool CanSaveSettingsButton
        {
            get { return _canSaveSettingsButton; }
            private set
            {
                _canSaveSettingsButton = value;
                NotifyOfPropertyChange(() => CanSaveSettingsButton);
            }
        }

        public bool IsConfiguringVjoyDevice { get; set; }
        public bool CanConfigureBlockingHidButton { get; set; }

        private bool IsNonUnityGameOrNotRunningUnityGame => !(_supportedApplication is SupportedUnityApplication) || !_supportedApplication.IsProcessRunning;

        /// <summary>
        /// Does nothing unless the active reporter is an HidApplicationStatusReporter, for example
        /// before activation or after deactivation when it is null. The configuration runs on a
        /// thread-pool thread. The first Refresh() shows the in-progress state before that work
        /// starts, and the second runs after the await returns.
        /// </summary>
        public async void ConfigureBlockingHidButton()
        {
            var hidStatus = _statusReporter as HidApplicationStatusReporter;
     
            if (hidStatus == null)
            {
                return;
            }
            
            IsConfiguringVjoyDevice = true;
            CanConfigureBlockingHidButton = false;
            Refresh();
            await Task.Run(() =>
            {
                hidStatus.Handle(new ConfigureHidMapperBlockingHidMessage());
            });
            Refresh();
        }

        /// <summary>
        /// Persists immediately, clears the dirty flag and publishes synchronously so other
        /// listeners see the saved game before this call returns.
        /// </summary>
        public void SaveSettingsButton()
        {
            _supportedApplication.SaveSettings();
            CanSaveSettingsButton = false;
            _eventAggregator.PublishOnCurrentThread(new GameSettingsChangedMessage {Game = _supportedApplication});
        }

        public void BrowseForSupportedApplicationExecutableButton()
        {
            // Builds a filter from the known process names: names "game" and "launcher" give "Game
            // executable|game.exe;launcher.exe", and null names give "*.exe".
            var filter = "Game executable|" + string.Join(";", (_supportedApplication.ProcessNames ?? new[] { "*" }).Select(st => st + ".exe"));
            var dlg = new OpenFileDialog
            {
                InitialDirectory = _supportedApplication.InstallDirectoryPath,
                DefaultExt = ".exe",
                Filter = filter
            };

            var result = dlg.ShowDialog();

            // ShowDialog returns a nullable bool; only an explicit true (OK) is handled, and
            // cancel or null does nothing.
            if (result != null && result.Value)
            {
                var fi = new FileInfo(dlg.FileName);
                // The chosen file's directory becomes the install location. On success the app is
                // enabled and saved at once, so the dirty flag ends cleared. A missing file or a
                // rejected directory publishes an error string instead.
                if (fi.Exists &&
                    _supportedApplication.TrySetInstallLocation(fi.Directory))
                {
                    CanSaveSettingsButton = true;
                    IsSupportedApplicationEnabled = true;
                    SaveSettingsButton();
                    Refresh();
                }
                else
                {
                    _eventAggregator.PublishOnUIThread(Properties.Resources.InvalidGameExecutableLocation);
                }
            }
        }
        public void DetectSupportedApplicationPath()
        {
            // A null result means detection failed. The game is then disabled, which also marks
            // settings dirty, and an error string is published. If TrySetInstallLocation rejects a
            // detected directory, nothing changes except the final Refresh().
            DirectoryInfo detectedDirectory = _supportedApplication.DetectInstallLocation(null);
            if (detectedDirectory == null)
            {
                IsSupportedApplicationEnabled = false;
                _eventAggregator.PublishOnUIThread(Properties.Resources.UnableToDetectGameInstallLocation);
            }
            else
            {
                if (_supportedApplication.TrySetInstallLocation(detectedDirectory))
                {
                    IsSupportedApplicationEnabled = true;
                    CanSaveSettingsButton = true;
                }
            }

            Refresh();
        }


        public void Dispose()
        {
            // The finalizer calls Dispose(false), which does nothing, so suppressing finalization
            // loses no cleanup.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Back()
        {
            _eventAggregator.PublishOnUIThread(new DeactivateMessage());
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Initialize runs only when a reporter is created, but the status check runs on every
            // activation.
            if (_statusReporter == null)
            {
                _statusReporter = _statusReporterFactory.CreateFromSupportedApplication(_supportedApplication, this);
                _statusReporter.Initialize();
            }

            _statusReporter.CheckApplicationStatus();
        }

        /// <summary>
        /// base.Refresh() raises change notification for all properties; ContentState is then
        /// recomputed and notifies separately only if its value changed.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            UpdateContentState();
        }

        protected override void OnDeactivate(bool close)
        {
            // Pending changes are saved before base deactivation, so leaving the page never drops
            // an edit.
            if (CanSaveSettingsButton)
            {
                SaveSettingsButton();
            }

            base.OnDeactivate(close);

            if (_statusReporter != null)
            {
                // Nulling the reporter makes the next activation create and initialize a new one.
                _statusReporter.Shutdown();
                _statusReporter = null;
            }
        }

        private bool HasRealFeatures
        {
            get { return !(_supportedApplication is UnsupportedApplication); }
        }

        private void HidMapperSettingsViewModelPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            CanSaveSettingsButton = true;
        }

        private void HandleProcessClosed(object sender, ProcessClosedEventArgs processClosedEventArgs)
        {
            // Matches case-insensitively against the app's process names; null ProcessNames never
            // matches, so unrelated process exits cause no refresh.
            if (_supportedApplication.ProcessNames?.Contains(processClosedEventArgs.ProcessInfo.Name, StringComparer.OrdinalIgnoreCase) == true)
            {
                Refresh();
            }
        }

        private void SupportedApplicationOnUserDataChanged(bool canSave)
        {
            // A false flag leaves the dirty state unchanged but still refreshes and republishes
            // the game.
            if (canSave)
            {
                CanSaveSettingsButton = true;
            }

            Refresh();
            _eventAggregator.PublishOnCurrentThread(new GameSettingsChangedMessage { Game = _supportedApplication });
        }

        private void SupportedApplicationOnPrerequisiteStatusChanged()
        {
            Refresh();
            _eventAggregator.PublishOnCurrentThread(new GameSettingsChangedMessage { Game = _supportedApplication });
        }

        public void Handle(HidMapperReadyMessage message)
        {
            // When ready, only the flag is cleared; the previous texts stay but are no longer
            // flagged.
            if (message.IsReady)
            {
                IsSupportedApplicationHidMapperNotReady = false;
            }
            else
            {
                IsSupportedApplicationHidMapperNotReady = true;
                SupportedApplicationHidMapperNotReadyText = message.Text;
                SupportedApplicationHidMapperNotReadyHelpUrl = message.HelpUrl;
                SupportedApplicationHidMapperNotReadyConfigureHidDescription = message.ConfigureHidDescription;
                SupportedApplicationHidMapperNotReadyConfigureHidButtonTitle = message.ConfigureButtonTitle;
            }
            Refresh();
        }

        /// <summary>
        /// Occurs when the HID Mapper File is created or removed
        /// </summary>
        /// <param name="message"></param>
        public void Handle(HidAppConfigurationFileReadyMessage message)
        {
            if (message.IsReady)
            {
                IsSupportedApplicationConfigurationFileMissing = false;
            }
            else
            {
                IsSupportedApplicationConfigurationFileMissing = true;
                SupportedApplicationConfigurationFileMissingMessage = message.Text;
            }
            Refresh();
        }


        public void Handle(HidConfigurationNeededMessage message)
        {

            // The IsNeeded flag is set the same way in both branches; only the error text differs,
            // and an empty string is stored as null.
            if (!String.IsNullOrEmpty(message.FailedAttemptTest))
            {
                SupportedApplicationHidMapperNotReadyConfigureHidError = message.FailedAttemptTest;
                IsConfigurationNeededForBlockingHid = message.IsNeeded;
            }
            else
            {
                SupportedApplicationHidMapperNotReadyConfigureHidError = null;
                IsConfigurationNeededForBlockingHid = message.IsNeeded;
            }
            // The configure button is enabled exactly when configuration is needed, which also
            // resets the false set by ConfigureBlockingHidButton.
            CanConfigureBlockingHidButton = message.IsNeeded;
            Refresh();
        }

        private void Dispose(bool isDisposing)
        {
            // Runs only from Dispose(); the finalizer path returns here without touching other
            // objects.
            if (isDisposing == false)
                return;

            // Only the process-closed subscription is removed here.
            if (_processEventSource.IsNotNull())
            {
                _processEventSource.ProcessClosed -= HandleProcessClosed;
            }
        }

        ~SupportedApplicationDetailedViewModel()
        {
            Dispose(false);
        }
    }
}
