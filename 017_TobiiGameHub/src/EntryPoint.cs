/*
 * Starts the desktop app: opens a rolling file log, registers install, uninstall and update hooks
 * with the installation API, applies an optional test culture, then allows one running instance. A
 * later launch sets the shared show event, forwards any show-game request over the local service
 * and returns. The first launch registers the logger, installation API and event as ready
 * instances in an Autofac container, adds the modules and runs the resolved application until it
 * shuts down. Startup and run failures are logged as fatal, and the exit line is written in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using Autofac;
using Serilog;
using Serilog.Events;
using Tobii.Gaming.Common.Net;
using Tobii.Gaming.Common.Net.Extensions;
using Tobii.Gaming.Common.Net.IpcEvents;
using Tobii.Gaming.Squirrel.Net;
using Tobii.GameHub.Core;
using Tobii.GameHub.Domain.Utils;
using Tobii.GameHub.Infrastructure.Registry;
using Tobii.GameHub.Next.Core.Model;
using Bootstrapper = Tobii.Gaming.Squirrel.Net.InstallationApiBootstrapper;
using ILogger = Tobii.Gaming.Common.Net.Abstractions.ILogger;
using LogEntrySeverity = Tobii.Gaming.Common.Net.Abstractions.LogEntrySeverity;

namespace Tobii.GameHub
{
  public static class EntryPoint
  {
    [STAThread]
    [LoaderOptimization(LoaderOptimization.MultiDomainHost)]
    public static void Main(string[] commandLineArguments)
    {
      // A new file starts each day, at most 31 files are kept and each is capped at 1 GiB. With
      // rolling on size turned off, Serilog drops further events once a day's file reaches the
      // cap. Disposing the logger at the end of the using block flushes it.
      using (var logger = new LoggerConfiguration()
        .WriteTo.File(path: GameHubPaths.LogsDirectoryPath + @"\GameHub-.log",
          outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message:lj}{NewLine}{Exception}",
          fileSizeLimitBytes: 1024 * 1024 * 1024, rollingInterval: RollingInterval.Day, rollOnFileSizeLimit: false, restrictedToMinimumLevel: LogEventLevel.Verbose, retainedFileCountLimit: 31)
        .CreateLogger())
      {
        var gameHubLogger = new GameHubLogger(logger);

        // The update feed address comes from an updateUri= argument, else the app setting, else
        // the built-in fallback.
        var installationApi = Bootstrapper.Create(GetSquirrelUpdateUri(commandLineArguments), commandLineArguments, gameHubLogger);
        installationApi
          .OnInitialInstall(_ => OnInitialInstall(installationApi))
          .OnUninstall(_ => OnUninstall(installationApi))
          .OnUpdate(_ => OnUpdate());

        try
        {
          gameHubLogger.Write(LogEntrySeverity.Information, "SyraVio start. args: [ " + string.Join(", ", commandLineArguments) + " ]");
          SetCulture(gameHubLogger, installationApi);

          var entryAssemblyGuid = Assembly.GetEntryAssembly().GetAssemblyGuid();
          using (var showApplicationEvent = new ShowApplicationEvent(entryAssemblyGuid))
          {
            using (var singleInstanceMutex = new SingleInstanceApplicationMutex(entryAssemblyGuid))
            {
              // The mutex is keyed on the entry assembly's GUID, so a second copy of the same
              // executable is detected here and hands off instead of starting.
              if (!singleInstanceMutex.IsFirstInstance)
              {
                gameHubLogger.Write(LogEntrySeverity.Fatal, $"Single instance application mutex for {entryAssemblyGuid} already owned.");
                showApplicationEvent.Set();
                ForwardIpcCommands();

                return;
              }

              var containerBuilder = new ContainerBuilder();
              containerBuilder.RegisterInstance(gameHubLogger).As<ILogger>().SingleInstance();
              containerBuilder.RegisterInstance(installationApi).As<IInstallationApi>().SingleInstance();
              containerBuilder.RegisterInstance(showApplicationEvent).AsSelf().SingleInstance();
              RegisterAutofacModules(containerBuilder);

              using (var container = containerBuilder.Build())
              using (var lifetimeScope = container.BeginLifetimeScope())
              {
                // Run blocks on the WPF application loop. Scope, container, mutex and event are
                // disposed in that order only after the app exits, so the instance lock is held
                // for the app's whole lifetime.
                lifetimeScope.Resolve<GameHubApplication>().Run();
              }
            }
          }
        }
        catch (Exception ex)
        {
          gameHubLogger.Write(LogEntrySeverity.Fatal, ex, "SyraVio startup failed.");
        }
        finally
        {
          gameHubLogger.Write(LogEntrySeverity.Information, "SyraVio exit.");
        }
      }
    }

    private static void OnInitialInstall(IInstallationApi installationApi)
    {
      RegistryInstallationHandler.OnInstall();
      GameHubPaths.MigrateSettingsFromOldPath();
    }

    private static void OnUninstall(IInstallationApi installationApi)
    {
      RegistryInstallationHandler.OnUninstall();
      installationApi.RemoveAllShortcuts();
    }

    private static void OnUpdate()
    {
      GameHubPaths.MigrateSettingsFromOldPath();
    }

    /// <summary>
    /// In Autofac the last registration of a service becomes its default, so this assembly's
    /// module, registered last, overrides any of the same services from the other modules.
    /// </summary>
    public static void RegisterAutofacModules(ContainerBuilder containerBuilder)
    {
      containerBuilder.RegisterModule<Infrastructure.AutofacModule>();
      containerBuilder.RegisterModule<Domain.AutofacModule>();
      containerBuilder.RegisterModule<Games.AutofacModule>();
      containerBuilder.RegisterModule<AutofacModule>();
    }

    /// <summary>
    /// No TestLocalization argument leaves the culture alone; an empty one selects en-ZW; any other
    /// value, e.g. "de-DE", is used as the culture name. An unknown name is logged as a warning and
    /// startup continues with the culture unchanged.
    /// </summary>
    private static void SetCulture(ILogger logger, IInstallationApi installationApi)
    {
      var cultureInfo = CommandLineArguments.TestLocalization;
      var localizationTestingCulture = "";
      if (cultureInfo.IsNotNull())
      {
        localizationTestingCulture = cultureInfo.IsEmpty() ? "en-ZW" : cultureInfo;
      }

      if (localizationTestingCulture.IsNotNullAndNotEmpty())
      {
        try
        {
          var cultureInfoOverride = new System.Globalization.CultureInfo(localizationTestingCulture);
          System.Globalization.CultureInfo.DefaultThreadCurrentCulture = cultureInfoOverride;
          System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = cultureInfoOverride;
          System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfoOverride;
        }
        catch (System.Globalization.CultureNotFoundException ex)
        {
          logger.Write(LogEntrySeverity.Warning, ex, "Failed to find culture: " + localizationTestingCulture);
        }
      }
    }

    private static void ForwardIpcCommands()
    {
      // Only a positive game id is forwarded; a missing ShowGame argument or a value of zero or
      // below sends nothing.
      if (!CommandLineArguments.ShowGame.HasValue)
      {
        return;
      }

      if (CommandLineArguments.ShowGame.Value <= 0)
      {
        return; // the game id is not a valid value.
      }

      // The call is synchronous; if no host answers on the endpoint, WCF throws and the catch in
      // Main logs it as a startup failure.
      var gameHubServiceClient = new GameHubServiceClient(
        ServiceDefaults.Binding,
        new EndpointAddress(ServiceDefaults.GameHubServiceEndpointAddress));

      var gameId = new GameId(CommandLineArguments.ShowGame.Value);
      gameHubServiceClient.ShowGameSettings(gameId);
    }

    /// <summary>
    /// Example: the argument "updateUri=C:\Feed" yields "C:\Feed". The first match wins, and a
    /// value that itself contains '=' splits into more than two parts and does not match.
    /// </summary>
    private static string GetSquirrelUpdateUri(IEnumerable<string> commandLineArguments)
    {
      foreach (var arg in commandLineArguments)
      {
        var split = arg.Split('=');
        if (split.Length == 2 && split[0] == "updateUri") return split[1];
      }

      // The app setting UpdateUri names the feed (a local folder here); the address below is the fallback.
      return System.Configuration.ConfigurationManager.AppSettings["UpdateUri"] ?? "https://updates.example/GameHub/updatesV2/";
    }
  }
}
