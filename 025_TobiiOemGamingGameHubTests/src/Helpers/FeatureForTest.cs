/*
 * Minimal IFeature for tests. Enable and Disable only toggle IsEnabled, and nothing ever sets
 * IsRunning, so it stays false. Start, Stop and the settings methods do nothing, and
 * FeatureSettingsAsDictionary returns a new empty dictionary on every call.
 */
using System;
using System.Collections.Generic;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;

namespace Tobii.Oem.Gaming.GameHub.Tests.Helpers
{
    class FeatureForTest : IFeature
    {
        public string Name { get; } = "Feature for test";

        public bool IsEnabled { get; set; }

        public void Enable()
        {
            IsEnabled = true;
        }

        public void Disable()
        {
            IsEnabled = false;
        }

        public bool IsRunning { get; }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void CommitFeatureSettings()
        {
        }

        public void UpdateFeatureSettings(Dictionary<string, object> settings)
        {
        }

        public Dictionary<string, object> FeatureSettingsAsDictionary()
        {
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// Starting from an empty delegate means raising Committed never finds it null.
        /// </summary>
        public event Action Committed = () => { };
    }
}
