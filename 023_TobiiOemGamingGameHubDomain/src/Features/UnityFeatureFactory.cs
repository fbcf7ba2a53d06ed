/*
 * Turns ids from plugin data into feature objects that all share one settings object. Create
 * accepts either a bare id string or a JSON object whose first property gives the id and an
 * optional value. Ids for keyboard hotkeys and for Misc values each merge into one cached feature
 * per factory, while other ids get a new feature on each call. Unknown ids yield null.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.Oem.Gaming.GameHub.Domain.Features
{
    public class UnityFeatureFactory : IUnityFeatureFactory
    {
        private readonly GamePluginSettings _settings;

        /// <summary>
        /// Cached so every hotkey id seen by this factory adds to the same feature instance.
        /// </summary>
        private KeyboardMappingFeature _keyboardMapping;

        private MiscFeature _misc;

        /// <summary>
        /// Leaves _settings null; Configure returns a separate factory with its own settings and
        /// empty caches.
        /// </summary>
        public UnityFeatureFactory()
        { }

        public UnityFeatureFactory(GamePluginSettings settings)
        {
            _settings = settings;
        }

        public IUnityFeatureFactory Configure(GamePluginSettings settings)
        {
            return new UnityFeatureFactory(settings);
        }

        public IFeature Create(object data)
        {
            JToken objectValue = null;

            // For {"ZoomKey": 325} the id is ZoomKey and 325 is passed on, while a plain "ZoomKey"
            // string gives no value. Data that is neither a string nor a JSON object with a
            // property returns null.
            var id = data as string;
            if (id == null)
            {
                var value = data as JObject;

                var firstProperty = value?.Properties().FirstOrDefault();
                if (firstProperty == null)
                    return null;

                id = firstProperty.Name;
                objectValue = firstProperty.Value;
            }

            switch (id)
            {
                // Both spellings map to the same feature.
                case "CleanUI":
                case "CleanUi":
                    return new CleanUiFeature(_settings);
                case "ExtendedView":
                    return new ExtendedViewFeature(_settings);
                case "AimAtGaze":
                    return new AimAtGazeFeature(_settings);
                case "HighlightAtGaze":
                    return new HighlightAtGazeFeature(_settings);
                case "InteractAtGaze":
                    return new InteractAtGazeFeature(_settings);
                case "RadialMenus":
                    return new RadialMenusFeature(_settings);
                case "KeyboardLight":
                    return new KeyboardLightFeature(_settings);
                case nameof(KeyboardSettings.ZoomKey):
                case nameof(KeyboardSettings.InteractKey):
                    return CreateOrUpdateKeyboardMappingFeature(objectValue, id);
                case "FireAtGaze":
                    return new FireAtGazeFeature(_settings);
                case nameof(MiscSettings.ClickTime):
                case nameof(MiscSettings.CrosshairEnabled):
                case nameof(MiscSettings.GazeAwareEnabled):
                case nameof(MiscSettings.LockOnTargetEnabled):
                    return CreateOrUpdateMiscFeature(id);
                case "Dwell":
                    return new DwellFeature(_settings);
                default:
                    return null;
            }
        }

        private KeyboardMappingFeature CreateOrUpdateKeyboardMappingFeature(JToken value, string id)
        {
            var keyboardMappingFeature = _keyboardMapping ?? (_keyboardMapping = new KeyboardMappingFeature(_settings));

            // The token is converted to int, so a non-numeric value throws. Without a value, Add
            // passes -1, which the hotkey setter writes as 0 and so clears that binding.
            if (value != null)
            {
                keyboardMappingFeature.Add(id, value.Value<int>());
            }
            else
            {
                keyboardMappingFeature.Add(id);
            }

            return keyboardMappingFeature;
        }

        /// <summary>
        /// Adds the id to the cached Misc feature's visible list and returns that same instance.
        /// </summary>
        private IFeature CreateOrUpdateMiscFeature(string id)
        {
            var miscFeature = _misc ?? (_misc = new MiscFeature(_settings));

            miscFeature.Add(id);

            return miscFeature;
        }
    }
}
