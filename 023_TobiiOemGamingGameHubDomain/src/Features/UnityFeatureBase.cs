/*
 * Common base for features backed by one shared plugin settings object. It stores the display name
 * and the settings, and leaves the enabled state, switching and Committed to subclasses.
 */
using System;
using System.Collections.Generic;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.Oem.Gaming.GameHub.Domain.Features
{
    public abstract class UnityFeatureBase : IFeature
    {
        protected GamePluginSettings Settings;

        protected UnityFeatureBase(string name, GamePluginSettings settings)
        {
            Name = name;
            Settings = settings;
        }

        public string Name { get; }

        /// <summary>
        /// Always true; Start and Stop do nothing.
        /// </summary>
        public bool IsRunning { get; } = true;

        public abstract event Action Committed;

        public abstract bool IsEnabled { get; }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public abstract void Enable();

        public abstract void Disable();

        /// <summary>
        /// Defaults for features with no extra values: export an empty dictionary and ignore
        /// restores.
        /// </summary>
        public virtual Dictionary<string, object> FeatureSettingsAsDictionary()
        {
            return new Dictionary<string, object>();
        }

        public virtual void UpdateFeatureSettings(Dictionary<string, object> settings)
        {}
    }
}
