/*
 * Abstract base for X-Plane support that builds one XPlaneHid from plugin source and target path
 * providers plus a game version, and exposes the extended view and third person camera features
 * built on it. A process counts as X-Plane only if the base name check passes and its full path
 * lies under an install directory. Valid process starts and stops are tracked in a shared id list,
 * so the application activates on the first start and deactivates only after the last stop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Core.Registry;
using static Tobii.GameHub.Next.Core.Model.FeatureConfiguration;
using Tobii.GameHub.Next.Infrastructure.Statistics;
using Tobii.Gaming.Common.Net.Extensions;
using Tobii.Gaming.Common.Net.Abstractions;

namespace Tobii.GameHub.Games.SupportedApplications
{
    using Tobii.GameHub.Domain.GameInstallDetection;
    using Tobii.GameHub.Domain.Hids;
    using Tobii.GameHub.Domain.Interfaces;
    using Tobii.GameHub.Domain.NextAdapters;
    using Tobii.GameHub.Domain.SupportedHid;
    using Tobii.GameHub.Next.Core.Model;

    public abstract class XPlaneBase : SupportedHidApplication
    {
        /// <summary>
        /// Ids of the valid processes that are running; only the changes from empty to non-empty
        /// and back trigger Activate and Deactivate.
        /// </summary>
        private readonly List<int> _activeProcessIds;

        public XPlaneBase(ExtendedViewFeature.Factory extendedViewFeatureFactory, ThirdPersonCameraFeature.Factory thirdPersonCameraFeatureFactory, XPlaneHid.Factory xplaneFactory, IProcessEventSource processEventSource, IInstalledApplicationsRepository installedApplicationsRepository, IStatisticsRecorder statisticsRecorder, ILogger logger, ITrackerStatusAdapter trackerStatusAdapter, IApplicationActivationTracker applicationActivationTracker, IApplicationUninstallRegistry uninstallRegistry, AbreVinci.Embryo.App.IStateSubject<State> stateSubject, AbreVinci.Embryo.App.IMessageDispatcher<Next.Core.Message> messageDispatcher, string title, int algoliaId, string gameVersion)
            : base(processEventSource, installedApplicationsRepository, statisticsRecorder, logger, title, algoliaId, trackerStatusAdapter, applicationActivationTracker, uninstallRegistry, stateSubject, messageDispatcher)
        {
            _activeProcessIds = new List<int>();

            // The path methods are passed as method groups, not strings, so the target path is
            // worked out from InstallDirectoryPaths each time the delegate is called.
            var xplane = xplaneFactory(GetPluginSourcePath, GetPluginTargetPath, gameVersion);

            // The identity lambda keeps the default extended view configuration unchanged;
            // SetDefaults then runs on the hid before the third person feature is built on it.
            this.ExtendedViewFeature = extendedViewFeatureFactory.Invoke(xplane, defaultConfig => defaultConfig);
            xplane.SetDefaults();
            this.ThirdPersonCameraFeature = thirdPersonCameraFeatureFactory.Invoke(xplane);
        }

        public ThirdPersonCameraFeature ThirdPersonCameraFeature { get; }

        public override IEnumerable<Domain.Interfaces.IFeature> SupportedFeatures => new Domain.Interfaces.IFeature[]
        {
            ExtendedViewFeature,
            ThirdPersonCameraFeature
        };

        public override bool IsConfigFileAvailable => true;

        /// <summary>
        /// True when any process name is running from any install directory.
        /// </summary>
        public override bool IsProcessRunning => InstallDirectoryPaths.Any(dir => ProcessNames.Any(processName => ProcessEventSource.IsProcessRunning(processName, dir)));

        public override bool IsProcessValid(IProcessInfo processInfo)
        {
            var hasValidname = base.IsProcessValid(processInfo);
            // A null FullPath counts as outside every directory, so such a process is rejected.
            var hasValidDirectory = InstallDirectoryPaths.Any(dir => processInfo.FullPath?.StartsWith(dir) ?? false);

            return hasValidname && hasValidDirectory;
        }

        protected override void OnValidProcessStarted(IProcessInfo processInfo)
        {
            // If two instances start, the first activates and the second is only recorded.
            if (_activeProcessIds.IsEmpty())
            {
                Activate(processInfo);
            }

            _activeProcessIds.Add(processInfo.Id);
        }

        protected override void OnValidProcessStopped(IProcessInfo processInfo)
        {
            // List.Remove drops one matching id; with ids 5 and 7 active, stopping 5 leaves 7, so
            // no deactivation happens yet.
            _activeProcessIds.Remove(processInfo.Id);

            if (_activeProcessIds.IsEmpty())
            {
                Deactivate();
            }
        }

        public virtual string GetPluginSourcePath()
        {
            // The plugin source sits in the application's base folder, under
            // xplane\TobiiPlugin\64\win.xpl, as the other shipped files do.
            var directoryName = AppDomain.CurrentDomain.BaseDirectory;

            return Path.Combine(directoryName, "xplane", "TobiiPlugin", "64", "win.xpl");
        }

        private string GetPluginTargetPath()
        {
            // With no install directory, or a null or empty first one, there is no target and null
            // is returned.
            if (InstallDirectoryPaths.FirstOrDefault().IsNullOrEmpty())
            {
                return null;
            }

            // For an install at D:\XP this gives D:\XP\Resources\plugins\TobiiPlugin\64\win.xpl,
            // matching the layout of the source path.
            return Path.Combine(InstallDirectoryPaths[0], "Resources", "plugins", "TobiiPlugin", "64", "win.xpl");
        }
    }
}
