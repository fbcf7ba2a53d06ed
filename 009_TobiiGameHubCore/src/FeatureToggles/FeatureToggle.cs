/*
 * Reads a feature toggle's state from a string lookup. The key is either passed in or taken from
 * the runtime class name, and Enabled parses the looked-up value as a boolean.
 */
using System;

namespace Tobii.GameHub.Core.FeatureToggles
{
    public class FeatureToggle : IFeatureToggle
    {
        private readonly IFeatureToggleDictionary _featureToggleLookup;
        private readonly string _key;

        public FeatureToggle(string key, IFeatureToggleDictionary featureToggleLookup)
        {
            _key = key;
            _featureToggleLookup = featureToggleLookup;
        }

        public FeatureToggle(IFeatureToggleDictionary featureToggleLookup)
        {
            _featureToggleLookup = featureToggleLookup;
            // GetType() returns the runtime subclass, so AlphaFeatureToggle is looked up under
            // "AlphaFeatureToggle".
            _key = GetType().Name;
        }

        public virtual bool Enabled
        {
            get
            {
                // TryParse leaves result false on failure, so a missing or non-boolean value means
                // disabled.
                Boolean.TryParse(_featureToggleLookup.GetValueForKey(_key ?? ""), out var result);

                return result;
            }
        }
    }
}
