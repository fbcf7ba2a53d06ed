using System.ServiceModel;
using System.Windows;
using LogEntrySeverity = Tobii.Gaming.Common.Net.Abstractions.LogEntrySeverity;

namespace Tobii.GameHub
{
  public partial class GameHubApplication
  {
    /// <summary>
    /// Wires the store's command handler and controllers, opens the service a second copy calls,
    /// then runs every start-up task; the user interface is one of them and shows the shell.
    /// </summary>
    private void OnStartup(object sender, StartupEventArgs startupEventArgs)
    {
      _commandHandler = _createCommandHandler(_program.Commands, _program.DispatchMessage);
      _hotkeyController = _createHotkeyController();
      _saveSettingsController = _createSaveSettingsController();
      _statisticsMonitor = _createStatisticsMonitor();

      try
      {
        _gameHubServiceHost.Open();
      }
      catch (CommunicationException ex)
      {
        // Without the service a second copy cannot hand over a game; the app itself still runs.
        _logger.Write(LogEntrySeverity.Error, ex, "Opening the SyraVio service failed.");
      }

      foreach (var runAtStartup in _runAtStartup)
      {
        runAtStartup.Run();
      }
    }
  }
}
