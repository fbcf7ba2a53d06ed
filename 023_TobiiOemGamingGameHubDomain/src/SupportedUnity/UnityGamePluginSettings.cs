/*
 * Bundles a game's features with the settings structure they were configured against, and relays
 * each feature's Committed event as one FeatureCommitted event. Initialize subscribes the relay
 * and Terminate removes it; calling Initialize twice subscribes twice, so each commit would then
 * fire twice.
 */
using System;
using System.Collections.Generic;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity
{
    public class UnityGamePluginSettings
    {
        public event Action FeatureCommitted;
        public IEnumerable<IFeature> Features { get; }
        public GamePluginSettings SettingsStructure { get; }

        public UnityGamePluginSettings(GamePluginSettings settingsMemoryStruct, ICollection<IFeature> features)
        {
            SettingsStructure = settingsMemoryStruct;
            Features = features;
        }

        public void Initialize()
        {
            foreach (var feature in Features)
            {
                feature.Committed += OnFeatureCommitted;
            }
        }

        public void Terminate()
        {
            foreach (var feature in Features)
            {
                feature.Committed -= OnFeatureCommitted;
            }
        }

        private void OnFeatureCommitted()
        {
            FeatureCommitted?.Invoke();
        }
    }
}
