/*
 * Represents one game run with an in-game plugin. It detects an install by finding the game
 * executable next to a matching <name>_Data folder. While active, it mirrors feature settings into
 * a shared-memory block named after the game identifier and asks the plugin invoker to start a
 * launcher for the game's process. The memory is opened in Activate, rewritten on each committed
 * feature change while activated, and disposed in Deactivate. ActivateProcessMonitor subscribes to
 * and initializes the feature settings, so commits reach this class only after it runs;
 * DeactivateProcessMonitor undoes both.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Tobii.Common.Logging;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Extensions;
using Tobii.Oem.Gaming.Common.Statistics;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Domain.Prerequisites;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity.Settings;
using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity
{
    public class SupportedUnityApplication : SupportedApplication
    {
        private readonly UnityGamePluginInvoker _gamePluginInvoker;
        private readonly string _sharedMemoryName;
        private readonly UnityGamePluginSettings _features;
        /// <summary>
        /// Gates OnFeatureCommitted, so a commit arriving after Deactivate does not write to the
        /// disposed shared memory.
        /// </summary>
        private bool _isActivated;
        private SharedMemory<GamePluginSettings> _mem;

        public SupportedUnityApplication(
            IProcessEventSource processEventSource,
            UnityGamePluginInvoker gamePluginInvoker,
            string identifier,
            string title,
            string processName,
            string webPage,
            UnityGamePluginSettings features,
            ISettingsPersistence settingsPersistence,
            IUsageStatisticsRecorder usageStatisticsRecorder,
            IInstalledApplicationsRepository installedApplicationsRepository) :
            base(processEventSource, settingsPersistence, usageStatisticsRecorder, installedApplicationsRepository, title)
        {
            // One process name per game; install detection and the running-process lookup both
            // match against it.
            ProcessNames = new[] {processName};
            WindowsRegistryUninstallDisplayName = title;
            SupportedFeatures = features.Features;
            // A web page that is no absolute address is kept as given (a malformed one would
            // otherwise fail the whole Unity game list).
            WebPage = new Uri(webPage, UriKind.RelativeOrAbsolute);

            _gamePluginInvoker = gamePluginInvoker;
            _sharedMemoryName = identifier;
            _features = features;
        }

        public override IEnumerable<string> ProcessNames { get; }

        public override IEnumerable<IFeature> SupportedFeatures { get; }

        protected override string WindowsRegistryUninstallDisplayName { get; }

        public override Uri WebPage { get; }

        public override void Activate(ProcessInfo process)
        {
            // The base call runs first, then the shared memory is created and the current settings
            // are written, so the game can read settings before its launcher is started.
            base.Activate(process);

            _isActivated = true;

            _mem = new SharedMemory<GamePluginSettings>(_sharedMemoryName);
            SendSettingsToGame();

            // With no process given, every running process whose name matches ProcessNames gets
            // the launcher invoked.
            if (process == null)
            {
                foreach (var name in ProcessNames)
                {
                    foreach (var runningProcess in Process.GetProcessesByName(name))
                    {
                        _gamePluginInvoker.InvokeLauncherFor(new ProcessInfo(runningProcess.Id, runningProcess.ProcessName));
                    }
                }
            }
            else
            {
                _gamePluginInvoker.InvokeLauncherFor(process);
            }
        }

        public override void Deactivate(ProcessInfo process)
        {
            _isActivated = false;
            // Null-conditional because Deactivate can run without a prior Activate.
            _mem?.Dispose();
            base.Deactivate(process);
        }

        public override void ActivateProcessMonitor()
        {
            _features.FeatureCommitted += OnFeatureCommitted;
            _features.Initialize();
            base.ActivateProcessMonitor();
        }

        public override void DeactivateProcessMonitor()
        {
            // Reverse order of ActivateProcessMonitor: base monitoring stops before the feature
            // subscription is removed and the features are terminated.
            base.DeactivateProcessMonitor();
            _features.FeatureCommitted -= OnFeatureCommitted;
            _features.Terminate();
        }

        protected override bool IsInstallLocationValid(ref DirectoryInfo directory)
        {
            if (!base.IsInstallLocationValid(ref directory))
            {
                return false;
            }

            // The base check runs first, so the recursive file scan happens only for directories
            // the base accepts.
            return FindUnityFingerPrint(directory);
        }

        private void SendSettingsToGame()
        {
            // The whole settings structure is written each time, not just the changed feature;
            // before Activate, _mem is null and nothing is written.
            _mem?.Write(_features.SettingsStructure);
        }

        private void OnFeatureCommitted()
        {
            if (_isActivated)
            {
                SendSettingsToGame();
            }
        }

        private bool FindUnityFingerPrint(DirectoryInfo dir)
        {
            // The scan is recursive, so one unreadable subfolder throws and makes the whole check
            // false rather than skipping that folder.
            try
            {
                // Find any exe in target folder, or any sub folder, that mathes process name and where there exist a "[exe_name]_Data" folder
                return dir.GetFiles("*.exe", SearchOption.AllDirectories).Any(FileIsTheUnityGameExecutable);
            }
            catch (Exception e)
            {
                this.LogInfo($"Could not access all folders under {dir.FullName}. Error: {e.Message}");
                return false;
            }
        }

        private bool FileIsTheUnityGameExecutable(FileInfo exe)
        {
            var dir = exe?.Directory;
            if (dir == null)
            {
                return false;
            }

            // Example: for process name "MyGame", C:\Games\X\MyGame.exe counts only if
            // C:\Games\X\MyGame_Data exists; the name comparison ignores case.
            var exeNameWithoutExtension = Path.GetFileNameWithoutExtension(exe.Name);
            return ProcessNames.Any(n => n.Equals(exeNameWithoutExtension, StringComparison.OrdinalIgnoreCase)) &&
                   dir.GetDirectories($"{exeNameWithoutExtension}_Data").Any();
        }

        private class SettingsFile : IUnityGamePluginSettingsFile
        {
            public string Version { get; set; }
            public string GameExecutablePath { get; set; }
            public GamePluginSettings Settings { get; set; }
        }
    }
}
