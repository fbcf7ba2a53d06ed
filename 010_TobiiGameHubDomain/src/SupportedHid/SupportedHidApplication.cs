/*
 * Base for supported applications whose only feature is extended view. Activation first runs the
 * subclass's configuration-file step, logging and then discarding any failure. It then starts
 * every enabled feature that is not already running, logging each start failure and moving on to
 * the next. Deactivation stops the features before the base class finishes. The install directory
 * is resolved from the uninstall registry key found by display name.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using AbreVinci.Embryo.App;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Core.Registry;
using Tobii.GameHub.Domain.GameInstallDetection;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Domain.NextAdapters;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Statistics;
using Tobii.Gaming.Common.Net.Abstractions;

namespace Tobii.GameHub.Domain.SupportedHid
{
    public abstract class SupportedHidApplication : SupportedApplication
    {
        private readonly IApplicationUninstallRegistry _uninstallRegistry;

        protected SupportedHidApplication(IProcessEventSource processEventSource,
            IInstalledApplicationsRepository installedApplicationsRepository,
            IStatisticsRecorder statisticsRecorder,
            ILogger logger,
            string title,
            int id,
            ITrackerStatusAdapter trackerStatusAdapter,
            IApplicationActivationTracker applicationActivationTracker,
            IApplicationUninstallRegistry uninstallRegistry,
            IStateSubject<State> stateSubject,
            IMessageDispatcher<Next.Core.Message> messageDispatcher
        ) : base(
            processEventSource,
            installedApplicationsRepository,
            statisticsRecorder,
            logger,
            title,
            id,
            trackerStatusAdapter,
            applicationActivationTracker, stateSubject, messageDispatcher
        )
        {
            _uninstallRegistry = uninstallRegistry;
        }

        public ExtendedViewFeature ExtendedViewFeature { get; protected set; }

        /// <summary>
        /// A new one-element array is built on each access, holding whatever ExtendedViewFeature a
        /// subclass has assigned.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IFeature> SupportedFeatures => new IFeature[]
        {
            ExtendedViewFeature
        };

        protected override void DoActivate(IProcessInfo process)
        {
            try
            {
                // Configure has already logged any failure before rethrowing. The empty catch lets
                // features start even if the configuration step failed.
                Configure();
            }
            catch
            {
            }

            // Features already running are skipped, so activating again does not start them twice.
            var featuresToActivate = SupportedFeatures
                .Where(f => f.IsEnabled && !f.IsRunning);

            foreach (var feature in featuresToActivate)
            {
                try
                {
                    feature.Start(process);
                }
                catch (Exception e)
                {
                    _logger.Write(LogEntrySeverity.Error, e, $"Could not start feature {feature.GetType().Name}.");
                }
            }
        }

        public override void Deactivate()
        {
            if (_isActivated)
            {
                // Every feature is stopped, running or not, but only if the application was
                // activated.
                foreach (var feature in SupportedFeatures)
                {
                    feature.Stop();
                }
            }

            base.Deactivate();
        }

        public abstract Guid Guid { get; }

        public abstract bool IsConfigFileAvailable { get; }

        private void Configure()
        {
            try
            {
                ModifyConfigurationFiles();
            }
            catch (Exception ex)
            {
                _logger.Write(LogEntrySeverity.Error, ex, $"Failed to configure {GameInfo.Title}.");
                throw;
            }
        }

        /// <summary>
        /// Empty by default, and subclasses may override it. An exception thrown from an override
        /// is logged by Configure and then dropped during activation.
        /// </summary>
        protected virtual void ModifyConfigurationFiles()
        {            
        }

        /// <summary>
        /// Looked up again on each access, by WindowsRegistryUninstallDisplayName.
        /// </summary>
        protected IApplicationUninstallRegistryKey ApplicationUninstallRegistryKey => 
            _uninstallRegistry.GetKeyForDisplayName(WindowsRegistryUninstallDisplayName);

        protected DirectoryInfo LoadInstallLocationFromRegistry()
        {
            string installLocationFromRegistry = ApplicationUninstallRegistryKey.InstallLocation;
            if (Directory.Exists(installLocationFromRegistry))
            {
                var directoryInfo = new DirectoryInfo(installLocationFromRegistry);
                // IsInstallLocationValid takes the directory by ref and may replace it, and the
                // method returns whatever it leaves there. A false result, or a registry path that
                // does not exist, gives null.
                if (!IsInstallLocationValid(ref directoryInfo))
                {
                    return null;
                }
                return directoryInfo;
            }
            
            return null;
        }
    }
}
