/*
 * Acts as the Caliburn.Micro bootstrapper and main-window host. It resolves view models and
 * services from an Autofac lifetime scope, creates the shell window hidden, and reveals it unless
 * the command line asks to stay hidden. Messages from the event aggregator drive the rest: hotkey
 * and profile settings open as modal dialogs, an open request shows and focuses the window, and a
 * quit request sets _explicitClose before closing it. The Closing handler reads that flag; while
 * it is false, the handler cancels the close and hides the window, so the process keeps running in
 * the background.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Windows;
using Autofac;
using Autofac.Core;
using CefSharp;
using Caliburn.Micro;
using Tobii.GameHub.Core;
using Tobii.GameHub.Domain.Utils;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Infrastructure.Registry;
using Tobii.GameHub.Infrastructure.Input.Hotkeys;
using Tobii.GameHub.Infrastructure.Input.Notification;
using Tobii.GameHub.Messages;
using Tobii.GameHub.ViewModels;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.Gaming.Common.Net.Extensions;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Statistics;

namespace Tobii.GameHub
{
    public class UserInterface :
        BootstrapperBase,
        IUserInterface,
        IRunAtStartup,
        IHandle<HotkeySettingsMessage>,
        IHandle<ProfileSettingsMessage>,
        IHandle<QuitApplicationMessage>,
        IHandle<OpenMainWindowMessage>
    {
        private readonly ILifetimeScope _lifetimeScope;
        private readonly IGameHubWindow _gameHubWindow;
        private readonly IStatisticsRecorder _statisticsRecorder;
        private readonly ILogger _logger;
        private readonly IWindowManager _windowManager;
        // temporary map to old displaying structure
        private readonly ShellViewModel _shellViewModel;
        private readonly WindowProcedureListener _windowProcedureListener;
        private readonly IHotkeyRelay _hotkeyRelay;
        /// <summary>
        /// Takes both the relay and the triggering message, so each dialog is built around the
        /// message it was opened for.
        /// </summary>
        private readonly Func<IHotkeyRelay, HotkeySettingsMessage, HotkeyRelayViewModel> _hotkeyRelayViewModelFactory;
        /// <summary>
        /// Set only by QuitApplication. While false, every attempt to close the main window is
        /// cancelled and turned into a hide.
        /// </summary>
        private bool _explicitClose;

        /// <summary>
        /// Passing false keeps Caliburn.Micro from attaching to the WPF Application's events, and
        /// Run calls Initialize itself. Subscribing here lets the handlers receive messages as soon
        /// as the object exists, even before Run has created the main window.
        /// </summary>
        public UserInterface(ILifetimeScope lifetimeScope,
                             ShellViewModel shellViewModel,
                             WindowProcedureListener windowProcedureListener,
                             IEventAggregator eventAggregator,
                             IHotkeyRelay hotkeyRelay,
                             Func<IHotkeyRelay, HotkeySettingsMessage, HotkeyRelayViewModel> hotkeyRelayViewModelFactory,
                             IWindowManager windowManager,
                             IGameHubWindow gameHubWindow,
                             IStatisticsRecorder statisticsRecorder,
                             ILogger logger)
            : base(false)
        {
            _lifetimeScope = lifetimeScope;
            _windowManager = windowManager;
            _shellViewModel = shellViewModel;
            _windowProcedureListener = windowProcedureListener;
            _hotkeyRelay = hotkeyRelay;
            _hotkeyRelayViewModelFactory = hotkeyRelayViewModelFactory;
            _gameHubWindow = gameHubWindow;
            _statisticsRecorder = statisticsRecorder;
            _logger = logger;
            eventAggregator.Subscribe(this);
        }

        /// <summary>
        /// The store's view models (Next.ViewModels) have their views among this app's views.
        /// </summary>
        protected override void Configure()
        {
            ViewLocator.AddNamespaceMapping("Tobii.GameHub.Next.ViewModels", "Tobii.GameHub.Views");
        }

        protected override object GetInstance(Type service, string key)
        {
            // An empty or whitespace key resolves by type, and any other key resolves a named
            // registration. Both use TryResolve, so a missing registration ends in the single
            // exception below.
            if (key.IsNullOrWhiteSpace())
            {
                if (_lifetimeScope.TryResolve(service, out var instance))
                {
                    return instance;
                }
            }
            else
            {
                if (_lifetimeScope.TryResolveNamed(key, service, out var instance))
                {
                    return instance;
                }
            }

            throw new DependencyResolutionException($"Could not resolve any instances of contract {key}");
        }

        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            // Autofac's collection support returns every registration of the service, or an empty
            // sequence when there is none.
            return _lifetimeScope.Resolve(typeof(IEnumerable<>).MakeGenericType(service))
                as IEnumerable<object>;
        }

        protected override void BuildUp(object instance)
        {
            // Fills settable properties of an object that already exists and was not constructed
            // through GetInstance.
            _lifetimeScope.InjectProperties(instance);
        }

        public void ShowGameSettings(GameId gameId)
        {
            // The work is queued to the UI thread without waiting, so the method can be called
            // from any thread and returns before the tab is shown.
            void ShowAndFocusGameSettings()
            {
                _logger.Write(LogEntrySeverity.Info, $"ShowGameSettings {gameId}");
                _shellViewModel.ShowGamesTab(gameId);
                // false is the same flag OpenMainWindow passes as TopMost, so the window is
                // focused without being forced on top.
                _gameHubWindow.ShowAndFocusWindow(false);
            }

            Execute.OnUIThreadAsync(ShowAndFocusGameSettings);
        }

        private void CreateMainWindowHidden()
        {
            // The initial settings make the window hidden, fully transparent, unactivated and
            // absent from the taskbar, so the shell exists without the user seeing it.
            _windowManager.ShowWindow(_shellViewModel, null, CreateMainWindowInitialSettings());
            var mainWindow = Application.Current.MainWindow;
            if (mainWindow.IsNotNull())
            {
                // Routes every close of the main window through the hide-or-quit logic in
                // MainWindowClosingEventHandler.
                mainWindow.Closing += MainWindowClosingEventHandler;
                var gameHubWindowHandle = new System.Windows.Interop.WindowInteropHelper(mainWindow).Handle;
                // A zero handle means no native window exists yet, so the listener is given the
                // handle only when it is nonzero.
                if (gameHubWindowHandle != IntPtr.Zero)
                {
                    _windowProcedureListener.SetWindowHandle(gameHubWindowHandle);
                }
            }
        }

        public void Handle(HotkeySettingsMessage hotkeySettingsMessage)
        {
            // Each message builds a fresh relay view model. ShowDialog is modal, so this handler
            // does not return until the dialog closes.
            var hotkeyRelayViewModel = _hotkeyRelayViewModelFactory(_hotkeyRelay, hotkeySettingsMessage);
            _windowManager.ShowDialog(hotkeyRelayViewModel, null, CreateSettingsForDialog());
        }

        public void Handle(ProfileSettingsMessage message)
        {
            // The message carries its own view model, which is shown with the same fixed-size,
            // no-taskbar settings as the hotkey dialog.
            _windowManager.ShowDialog(message.ViewModel, null, CreateSettingsForDialog());
        }

        private void MainWindowClosingEventHandler(object sender, CancelEventArgs cancelEventArgs)
        {
            // The close is cancelled unless QuitApplication set the flag. Either way the active
            // item is deactivated without being closed (false) and the window is hidden, so
            // OpenMainWindow can show and reactivate it later.
            cancelEventArgs.Cancel = !_explicitClose;
            var mainWindow = Application.Current.MainWindow;
            if (mainWindow.IsNotNull())
            {
                _shellViewModel.DeactivateItem(_shellViewModel.ActiveItem, false);
                mainWindow.Hide();
            }

            if (_explicitClose)
            {
                // Only an explicit quit goes on to shut the whole application down.
                Application.Current.Shutdown();
            }
        }

        private static IDictionary<string, object> CreateMainWindowInitialSettings()
        {
            // ExpandoObject implements IDictionary<string, object>, so these dynamic assignments
            // become the name/value pairs the window manager applies to the new window. For
            // example, on a 1920x1080 primary screen the requested size is 960x720, but MinWidth
            // 1200 and MinHeight 800 take precedence, so the window becomes 1200x800.
            dynamic settings = new ExpandoObject();

            settings.SizeToContent = SizeToContent.Manual;
            settings.Width = SystemParameters.PrimaryScreenWidth / 2;
            settings.Height = SystemParameters.PrimaryScreenHeight / 1.5;
            settings.MinHeight = 800;
            settings.MinWidth = 1200;
            settings.ShowActivated = false;
            settings.ShowInTaskbar = false;
            settings.Opacity = 0d;
            settings.Visibility = Visibility.Hidden;

            return settings;
        }

        private static IDictionary<string, object> CreateSettingsForDialog()
        {
            // Dialogs get a fixed size and stay off the taskbar.
            dynamic settings = new ExpandoObject();

            settings.ResizeMode = ResizeMode.NoResize;
            settings.ShowInTaskbar = false;

            return settings;
        }

        private void OpenMainWindow(bool TopMost)
        {
            _logger.Write(LogEntrySeverity.Info, "Open already running application." );
            _statisticsRecorder.Record("app.open");
            // Runs synchronously on the UI thread, so the window is visible before the shell's
            // item is reactivated below.
            Execute.OnUIThread(() => _gameHubWindow.ShowAndFocusWindow(TopMost));

            // The Closing handler deactivated the current item when it hid the window. ActiveItem
            // is null before any item has been activated, and in that case there is nothing to
            // reactivate.
            if (_shellViewModel.ActiveItem != null)
            {
                _shellViewModel.ActivateItem(_shellViewModel.ActiveItem);
            }
        }

        private void QuitApplication()
        {
            _statisticsRecorder.Record("app.quit", "");
            // The flag must be true before Close runs; otherwise the Closing handler cancels the
            // close and only hides the window.
            _explicitClose = true;
            Execute.OnUIThread(_gameHubWindow.Close);
        }

        protected override void OnExit(object sender, EventArgs e)
        {
            base.OnExit(sender, e);
        }

        /// <summary>
        /// Implemented explicitly, so these two handlers are reachable only through the IHandle
        /// interfaces that the event aggregator calls.
        /// </summary>
        void IHandle<OpenMainWindowMessage>.Handle(OpenMainWindowMessage message)
        {
            OpenMainWindow(message.TopMost);
        }

        void IHandle<QuitApplicationMessage>.Handle(QuitApplicationMessage message)
        {
            QuitApplication();
        }

        public void Run()
        {
            // Initialize runs the Configure override, so the view namespace mapping is in place
            // before the shell window is created below.
            Initialize();

            CreateMainWindowHidden();

            _statisticsRecorder.Record("app.start");

            // When started hidden, the window stays invisible until an OpenMainWindowMessage or
            // ShowGameSettings shows it.
            if (!CommandLineArguments.IsHidden)
            {
                Execute.OnUIThreadAsync(() => _gameHubWindow.ShowAndBringToFront());
            }

            SetGlobalTooltipProperties();
        }

        private static void SetGlobalTooltipProperties()
        {
            // OverrideMetadata on FrameworkElement changes these defaults for every element in the
            // process: tooltips show on disabled controls and appear with no delay. WPF throws if
            // the same property's metadata is overridden twice for one type, so this can run only
            // once per process.
            System.Windows.Controls.ToolTipService.ShowOnDisabledProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(true));
            System.Windows.Controls.ToolTipService.InitialShowDelayProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(0));
        }
    }
}
