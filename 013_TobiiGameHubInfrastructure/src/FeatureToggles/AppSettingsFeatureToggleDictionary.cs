using System.Configuration;
using Tobii.GameHub.Core.FeatureToggles;

namespace Tobii.GameHub.Infrastructure.FeatureToggles
{
    /// <summary>
    /// Feature toggles from the app's configuration file (appSettings); null for a key it does not set.
    /// </summary>
    public class AppSettingsFeatureToggleDictionary : IFeatureToggleDictionary
    {
        public string GetValueForKey(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
