/*
 * Base for games driven through the infinite-screen HID feature. Activate runs the base
 * activation, then calls Configure, which wraps any failure from ModifyConfigurationFiles in a
 * SupportedApplicationConfigurationException that Activate logs and absorbs. It then starts each
 * enabled feature that is not yet running, and Deactivate stops every feature. Subclasses supply
 * the Guid, config-file availability and InfiniteScreenFeature, and may override the file edits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tobii.Common.Logging;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Domain.Features;
using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
using Tobii.Oem.Gaming.GameHub.Domain.Prerequisites;
using Tobii.Oem.Gaming.InfiniteScreen.Core;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Exceptions;
using Tobii.Oem.Gaming.Common.Statistics;

namespace Tobii.Oem.Gaming.GameHub.Domain.SupportedHid
{
    public abstract class SupportedHidApplication : SupportedApplication
    {
        protected readonly ILegacySettingsSerializer _legacySettingsSerializer;

        private readonly IProcessEventSource _processEventSource;
        protected SupportedHidApplication(IProcessEventSource processEventSource,
                                          ILegacySettingsSerializer legazySettingsSerializer,
                                          ISettingsPersistence settingsPersistence,
                                          IUsageStatisticsRecorder usageStatisticsRecorder,
                                          IInstalledApplicationsRepository installedApplicationsRepository,
                                          string title)
            : base(processEventSource, settingsPersistence, usageStatisticsRecorder, installedApplicationsRepository, title)
        {
            _processEventSource = processEventSource;
            _legacySettingsSerializer = legazySettingsSerializer;
        }

        public abstract Guid Guid { get; }

        public abstract bool IsConfigFileAvailable { get; }

        protected ILegacySettingsSerializer LegacySettingsSerializer { get { return _legacySettingsSerializer; } }

        protected IUsageStatisticsRecorder UsageStatisticsRecorder { get { return _usageStatisticsRecorder; } }

        public override void Activate(ProcessInfo process)
        {
            base.Activate(process);

            try
            {
                Configure();
            }
            catch (SupportedApplicationConfigurationException e)
            {
                this.LogInfo(e.Message);
                // Walks the whole inner-exception chain, logging each message indented by two
                // spaces under the top message.
                for (Exception inner = e.InnerException; inner != null; inner = inner.InnerException)
                    this.LogInfo(string.Format("  {0}", inner.Message));
            }

            // Features already running are skipped, so a repeated Activate does not start them
            // twice. Each start failure is logged without stopping the others.
            var featuresToStart = SupportedFeatures.Where(f => f.IsEnabled && !f.IsRunning);
            foreach (var feature in featuresToStart)
            {
                try
                {
                    feature.Start();
                }
                catch (Exception err)
                {
                    this.LogWarning(string.Format("Could not start feature {0}: {1}", feature.GetType().Name, err.Message));
                }
            }
        }

        public override void Deactivate(ProcessInfo process)
        {
            base.Deactivate(process);

            // Stop is called on every feature whatever its state, and an exception here is not
            // caught.
            foreach (var feature in SupportedFeatures)
            {
                feature.Stop();
            }
        }

        public InfiniteScreenHidFeature InfiniteScreenFeature { get; protected set; }

        public override IEnumerable<IFeature> SupportedFeatures
        {
            // A fresh one-item array is built on each read. InfiniteScreenFeature must be set by
            // the subclass before Activate or Deactivate, since a null entry would fail when
            // dereferenced.
            get { return new IFeature[] { InfiniteScreenFeature }; }
        }

        protected override void Configure()
        {
            try
            {
                ModifyConfigurationFiles();
            }
            catch (Exception e)
            {
                // The title is added to the message, and the original error is kept as the inner
                // exception, which Activate logs.
                throw new SupportedApplicationConfigurationException("Failed to configure '" + Title + "'.", e);
            }
        }

        /// <summary>
        /// Does nothing by default, so applications without config files configure successfully.
        /// </summary>
        protected virtual void ModifyConfigurationFiles()
        {
            
        }

        /// <summary>
        /// Returns null when the registry's install location is not an existing directory or when
        /// IsInstallLocationValid rejects it. The ref parameter lets that check replace the
        /// directory that is returned.
        /// </summary>
        protected DirectoryInfo LoadInstallLocationFromRegistry()
        {
            string registryValue = ApplicationUninstallRegistryKey.InstallLocation;

            if (Directory.Exists(registryValue))
            {
                DirectoryInfo result = new DirectoryInfo(registryValue);
                if (!IsInstallLocationValid(ref result))
                {
                    return null;
                }

                return result;
            }

            return null;
        }
    }
}
