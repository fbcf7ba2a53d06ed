using System;
using System.Collections.Generic;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;

namespace Tobii.Oem.Gaming.GameHub.Domain.Features
{
    /// <summary>
    /// A feature an unsupported game would offer, by name only: it is never enabled and has no
    /// settings.
    /// </summary>
    public class NamedUnsupportedFeature : IFeature
    {
        public NamedUnsupportedFeature(string name)
        {
            Name = name;
        }

        public event Action Committed;

        public string Name { get; }

        public bool IsEnabled => false;

        public bool IsRunning => false;

        public void Enable()
        {
        }

        public void Disable()
        {
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public Dictionary<string, object> FeatureSettingsAsDictionary()
        {
            return new Dictionary<string, object>();
        }

        public void UpdateFeatureSettings(Dictionary<string, object> settings)
        {
        }
    }
}
