/*
 * Describes DCS World directly on SupportedHidApplication, without the Arma base. It reports a
 * config file as always available. It detects the install under three possible names, and it
 * accepts either the found folder or its parent if that folder holds bin\DCS.exe. Each time the
 * install location changes, the base handler runs and then HeadTracker.dll is copied from the
 * application folder into the game's bin folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbreVinci.Embryo.App;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Core.Registry;
using Tobii.GameHub.Domain;
using Tobii.GameHub.Domain.GameInstallDetection;
using Tobii.GameHub.Domain.Hids;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Domain.NextAdapters;
using Tobii.GameHub.Domain.SupportedHid;
using Tobii.GameHub.Domain.Utils;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Statistics;
using Tobii.Gaming.Common.Net.Abstractions;

namespace Tobii.GameHub.Games.SupportedApplications
{
    public class DcsWorld : SupportedHidApplication
    {
        public DcsWorld(ExtendedViewFeature.Factory extendedViewFeatureFactory,
            FreeTrackHid.Factory6DOF freeTrackFactory,
            IProcessEventSource processEventSource,
            IInstalledApplicationsRepository installedApplicationsRepository,
            IStatisticsRecorder statisticsRecorder,
            ILogger logger,
            ITrackerStatusAdapter trackerStatusAdapter,
            IApplicationActivationTracker applicationActivationTracker,
            IApplicationUninstallRegistry uninstallRegistry,
            IStateSubject<State> stateSubject,
            IMessageDispatcher<Message> messageDispatcher)
            : base(processEventSource, installedApplicationsRepository, statisticsRecorder, logger, "DCS World", 21662, trackerStatusAdapter, applicationActivationTracker, uninstallRegistry, stateSubject, messageDispatcher)
        {
            // The first three arguments are π, 2π and 4π (≈3.142, 6.283, 12.566). The last three
            // are 10, 3 and 1.
            var freeTrackHid = freeTrackFactory((float) Math.PI, 2*((float) Math.PI), 2*2*((float) Math.PI), 10f, 3f, 1f);

            // The default configuration is passed through unchanged, so head roll keeps whatever
            // the default sets.
            ExtendedViewFeature = extendedViewFeatureFactory(freeTrackHid, defaultConfig => defaultConfig);
        }

        public override Guid Guid => new Guid("461AB415-E589-4C11-BE35-4E15FEAA342C");

        protected override string WindowsRegistryUninstallDisplayName => "DCS World";

        public override IEnumerable<string> ProcessNames => new[] {"DCS"};

        /// <summary>
        /// Always true, with no file check, unlike the Arma games.
        /// </summary>
        public sealed override bool IsConfigFileAvailable => true;

        protected sealed override DirectoryInfo[] DetectInstallLocation()
        {
            // The lookup accepts the game's title or either of two other names.
            return _installedApplicationsRepository.DetectInstallLocation(new NameQuery(GameInfo.Title, "DCS World Steam Edition", "DCS World OpenBeta"));
        }

        protected override bool IsInstallLocationValid(ref DirectoryInfo directory)
        {
            if (!base.IsInstallLocationValid(ref directory))
            {
                return false;
            }

            // The found folder itself holds bin\DCS.exe, so it is used as it is.
            if (IsValidGameDirectory(directory))
            {
                return true;
            }

            // Special handling for DCS World OpenBeta
            if (IsValidGameDirectory(directory.Parent))
            {
                // The parent is written back through ref so the caller uses it as the install
                // location.
                directory = directory.Parent;
                return true;
            }

            return false;
        }

        private bool IsValidGameDirectory(DirectoryInfo gameDirectory)
        {
            // The first process name is "DCS", so this checks for <folder>\bin\DCS.exe. ExistsNow
            // refreshes the directory state and also handles null.
            return gameDirectory.ExistsNow() && File.Exists(Path.Combine(gameDirectory.FullName, "bin", ProcessNames.FirstOrDefault() + ".exe"));
        }

        protected sealed override void OnInstallLocationChanged(string installLocation)
        {
            // The base handler runs before the plugin copy.
            base.OnInstallLocationChanged(installLocation);
            CopyHeadTrackerPlugin(installLocation);
        }

        private void CopyHeadTrackerPlugin(string installLocation)
        {
            var sourceFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HeadTracker.dll");
            // The plugin goes to <installLocation>\bin\HeadTracker.dll, next to the DCS
            // executable.
            var destinationFile = Path.Combine(Path.Combine(installLocation, "bin"), "HeadTracker.dll");

            // The hashes are compared only when the destination exists. Equal contents skip the
            // copy, so repeated location changes do not rewrite the file.
            if (File.Exists(destinationFile) && FileDeployer.ComputeFileHash(destinationFile).SequenceEqual(FileDeployer.ComputeFileHash(sourceFile)))
            {
                return; // it is already copied
            }

            try
            {
                FileDeployer.CopyFileAndCreateFolder(sourceFile, destinationFile);
            }
            catch (Exception ex)
            {
                _logger.Write(LogEntrySeverity.Error, ex, "Unable to copy " + sourceFile + " to " + destinationFile + ".");
            }
        }
    }
}
