/*
 * Ties the WPF application, the local service host and the app's message program together. The
 * constructor hooks the application's Startup and Exit events and builds the service host around
 * this object, so requests forwarded by a second instance arrive at ShowGameSettings. Run then
 * blocks on the application loop. The command handler, hotkey, settings-saving and statistics
 * components are held as factories, and the Exit handler disposes whichever instances exist before
 * closing the host.
 */
using System;
using System.ServiceModel;
using System.Windows;
using Tobii.Gaming.Common.Net;
using Tobii.GameHub.Core;
using Tobii.GameHub.Next.App.Controllers;
using Tobii.GameHub.Next.App.Statistics;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Application = System.Windows.Application;
using ILogger = Tobii.Gaming.Common.Net.Abstractions.ILogger;
using LogEntrySeverity = Tobii.Gaming.Common.Net.Abstractions.LogEntrySeverity;

namespace Tobii.GameHub
{
  [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
  public partial class GameHubApplication : IGameHubService
  {
    private readonly GameHubServiceHost _gameHubServiceHost;
    private readonly IUserInterface _userInterface;
    private readonly ILogger _logger;
    private readonly System.Collections.Generic.IEnumerable<IRunAtStartup> _runAtStartup;
    private readonly Application _application;

    private readonly AbreVinci.Embryo.App.IProgram<State, Next.Core.Message, Next.Core.Command> _program;
    private readonly Func<System.IObservable<Next.Core.Command>, Action<Next.Core.Message>, CommandHandler> _createCommandHandler;
    private readonly Func<HotkeyController> _createHotkeyController;
    private readonly Func<SaveSettingsController> _createSaveSettingsController;
    private readonly Func<StatisticsMonitor> _createStatisticsMonitor;
    private CommandHandler _commandHandler;
    private HotkeyController _hotkeyController;
    private SaveSettingsController _saveSettingsController;
    private StatisticsMonitor _statisticsMonitor;

    public GameHubApplication(
      IUserInterface userInterface,
      ILogger logger,
      System.Collections.Generic.IEnumerable<IRunAtStartup> runAtStartup,
      Func<object, GameHubServiceHost> gameHubServiceHostFactory,
      Application application,
      AbreVinci.Embryo.App.IProgram<State, Next.Core.Message, Next.Core.Command> program,
      Func<System.IObservable<Next.Core.Command>, Action<Next.Core.Message>, CommandHandler> createCommandHandler,
      Func<HotkeyController> createHotkeyController,
      Func<SaveSettingsController> createSaveSettingsController,
      Func<StatisticsMonitor> createStatisticsMonitor)
    {
      // Passing this makes the host dispatch every service call to this one object, matching the
      // single-instance, single-concurrency service behavior, so calls run one at a time.
      _gameHubServiceHost = gameHubServiceHostFactory?.Invoke(this);
      _userInterface = userInterface;
      _logger = logger;
      _runAtStartup = runAtStartup;
      _application = application;
      _program = program;
      _createCommandHandler = createCommandHandler;
      _createHotkeyController = createHotkeyController;
      _createSaveSettingsController = createSaveSettingsController;
      _createStatisticsMonitor = createStatisticsMonitor;

      // With explicit shutdown the app keeps running after its last window closes and ends only
      // when Shutdown is called, which is also when Exit fires.
      _application.ShutdownMode = ShutdownMode.OnExplicitShutdown;
      _application.Startup += OnStartup;
      _application.Exit += OnExit;
    }

    public void ShowGameSettings(GameId gameId)
    {
      try
      {
        _userInterface.ShowGameSettings(gameId);
      }
      catch (Exception ex)
      {
        _logger.Write(LogEntrySeverity.Error, ex, "Call to SyraVio Service failed.");
        // The error is logged first, then wrapped as a fault so the calling instance receives an
        // error reply instead of a faulted channel.
        throw new FaultException<Exception>(ex, ex.Message);
      }
    }

    private void OnExit(object sender, ExitEventArgs exitEventArgs)
    {
      // Null-conditional calls because these fields stay null until their components are created,
      // for example if the app exits early.
      _saveSettingsController?.Dispose();
      _hotkeyController?.Dispose();
      _commandHandler?.Dispose();
      _statisticsMonitor?.Dispose();
      _gameHubServiceHost.Close();
    }

    public void Run()
    {
      _application.Run();
    }
  }
}
