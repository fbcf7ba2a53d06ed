using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;

namespace Tobii.Oem.Gaming.GameHub.Domain.Features
{
    public interface IUnityFeatureFactory
    {
        /// <summary>
        /// Returns a factory, so Configure(...).Create(...) can be written as one chain.
        /// </summary>
        IUnityFeatureFactory Configure(GamePluginSettings settings);

        IFeature Create(object data);
    }
}
