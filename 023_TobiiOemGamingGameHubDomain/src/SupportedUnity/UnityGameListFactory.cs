/*
 * Turns each immediate subfolder of a root directory into a SupportedUnityApplication. Each folder
 * supplies plugin.json, read by GameConfiguration for the process name, and settings info, read by
 * GameInfoSettings for title, web page and feature settings. Folders without that settings info
 * are skipped. The work runs only as the result is enumerated, and enumerating again repeats it
 * and creates new application objects. The feature factory of each game is configured with one
 * fresh GamePluginSettings structure, which the application later copies into shared memory.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Statistics;
using Tobii.Oem.Gaming.GameHub.Domain.Features;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity.Settings;
using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity
{
    public class UnityGameListFactory : IUnityGameListFactory
    {
        private readonly IProcessEventSource _processEventSource;
        private readonly IUnityFeatureFactory _featureFactory;
        private readonly UnityGamePluginInvoker _pluginInvoker;
        private readonly ISettingsPersistence _settingsPersistence;
        private readonly IUsageStatisticsRecorder _usageStatisticsRecorder;
        private readonly IInstalledApplicationsRepository _installedApplicationsRepository;

        public UnityGameListFactory(
            IProcessEventSource processEventSource,
            IUnityFeatureFactory featureFactory,
            UnityGamePluginInvoker pluginInvoker,
            ISettingsPersistence settingsPersistence,
            IUsageStatisticsRecorder usageStatisticsRecorder,
            IInstalledApplicationsRepository installedApplicationsRepository)
        {
            _processEventSource = processEventSource;
            _featureFactory = featureFactory;
            _pluginInvoker = pluginInvoker;
            _settingsPersistence = settingsPersistence;
            _usageStatisticsRecorder = usageStatisticsRecorder;
            _installedApplicationsRepository = installedApplicationsRepository;
        }

        public IEnumerable<ISupportedApplication> CreateFrom(DirectoryInfo rootDirectory)
        {
            var gameDirs = rootDirectory.GetDirectories();

            foreach (var dir in gameDirs)
            {
                var conf = GameConfiguration.Load(dir);
                var supportedSettingsInfo = GameInfoSettings.Load(dir);

                if (supportedSettingsInfo != null)
                {
                    // A new structure per game, so no two games share setting storage.
                    GamePluginSettings memoryStructurSettings = new GamePluginSettings();
                    var factory = _featureFactory.Configure(memoryStructurSettings);
                    // Settings the factory cannot map come back null and are dropped. Distinct
                    // removes features that are equal by their own equality, so a setting listed
                    // twice yields one feature.
                    var features = supportedSettingsInfo.Settings.Select(factory.Create).Where(f => f != null).Distinct().ToArray();
                    var featureSettings = new UnityGamePluginSettings(memoryStructurSettings, features);

                    yield return new SupportedUnityApplication(
                        _processEventSource,
                        _pluginInvoker,
                        dir.Name,
                        supportedSettingsInfo.DisplayName,
                        conf.ProcessName,
                        supportedSettingsInfo.WebPage ?? "https://games.example",
                        featureSettings,
                        _settingsPersistence,
                        _usageStatisticsRecorder,
                        _installedApplicationsRepository);
                }
            }
        }
    }
}
