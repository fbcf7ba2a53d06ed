using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbreVinci.Embryo.App;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Core.Registry;
using Tobii.GameHub.Domain.GameInstallDetection;
using Tobii.GameHub.Domain.Hids;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Domain.NextAdapters;
using Tobii.GameHub.Domain.SupportedHid;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Statistics;
using Tobii.Gaming.Common.Net.Abstractions;

namespace Tobii.GameHub.Games.SupportedApplications
{
    /// <summary>
    /// Head rotation goes to the game through a three-axis FreeTrack output. The install folder is
    /// the game root that holds a Products folder.
    /// </summary>
    public class EliteDangerous : SupportedHidApplication
    {
        public EliteDangerous(ExtendedViewFeature.Factory extendedViewFeatureFactory,
            FreeTrackHid.Factory3DOF freeTrackFactory,
            IProcessEventSource processEventSource,
            IInstalledApplicationsRepository installedApplicationsRepository,
            IStatisticsRecorder statisticsRecorder,
            ILogger logger,
            ITrackerStatusAdapter trackerStatusAdapter,
            IApplicationActivationTracker applicationActivationTracker,
            IApplicationUninstallRegistry uninstallRegistry,
            IStateSubject<State> stateSubject,
            IMessageDispatcher<Message> messageDispatcher)
            : base(processEventSource, installedApplicationsRepository, statisticsRecorder, logger, "Elite Dangerous", 29304, trackerStatusAdapter, applicationActivationTracker, uninstallRegistry, stateSubject, messageDispatcher)
        {
            // Rotation ranges of 2*PI; position passes through unscaled.
            var freeTrackHid = freeTrackFactory(2 * (float) Math.PI, 2 * (float) Math.PI, 2 * (float) Math.PI);

            // The default extended-view configuration is used unchanged.
            ExtendedViewFeature = extendedViewFeatureFactory(freeTrackHid, defaultConfig => defaultConfig);
        }

        public override Guid Guid => new Guid("F1BC2D88-6D82-4591-90FD-CCC791F5A184");

        protected override string WindowsRegistryUninstallDisplayName => "Elite Dangerous";

        /// <summary>
        /// These names serve both as process names and, with ".exe", as the executables
        /// IsValidGameDirectory looks for.
        /// </summary>
        public override IEnumerable<string> ProcessNames => new[] { "EliteDangerous32", "EliteDangerous64" };

        /// <summary>
        /// Elite Dangerous has no game configuration file to change.
        /// </summary>
        public sealed override bool IsConfigFileAvailable => true;

        protected sealed override DirectoryInfo[] DetectInstallLocation()
        {
            // Any non-null result wins, even an empty array; the fallback runs only on null.
            var directories = base.DetectInstallLocation();
            if (directories != null)
            {
                return directories;
            }

            // Fallback: the game folder under local application data, accepted only if a Products
            // subfolder holds a game executable.
            var localAppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Frontier_Developments");
            var directory = new DirectoryInfo(localAppData);
            // Returns null rather than an empty array when the fallback folder fails the check,
            // matching what the base detection signals.
            return IsValidGameDirectory(directory) ? new[] { directory } : null;
        }

        /// <summary>
        /// Through the ref parameter, a product folder is replaced by the game root. For example,
        /// Frontier_Developments\Products\X becomes Frontier_Developments.
        /// </summary>
        protected override bool IsInstallLocationValid(ref DirectoryInfo directory)
        {
            if (!base.IsInstallLocationValid(ref directory))
            {
                return false;
            }

            // The path may point at the game root, which holds the Products folder.
            if (IsValidGameDirectory(directory))
            {
                return true;
            }

            // Or at a product folder two levels below it.
            if (directory.Parent.ExistsNow() && directory.Parent.Parent.ExistsNow())
            {
                var valid = IsValidGameDirectory(directory.Parent.Parent);
                if (valid)
                {
                    directory = directory.Parent.Parent;
                }

                return valid;
            }

            // Any other folder, for example one only a single level below the root, is rejected.
            return false;
        }

        private bool IsValidGameDirectory(DirectoryInfo gameDirectory)
        {
            if (!gameDirectory.ExistsNow())
            {
                return false;
            }

            // Only the direct subfolders of Products are searched, not deeper ones.
            var productsRootDirectory = Path.Combine(gameDirectory.FullName, "Products");
            // A product counts as installed if either the 32-bit or the 64-bit executable is present.
            return Directory.Exists(productsRootDirectory) &&
                   Directory.GetDirectories(productsRootDirectory).Any(productDirectory =>
                       ProcessNames.Any(processName => File.Exists(Path.Combine(productDirectory, processName + ".exe"))));
        }
    }
}
