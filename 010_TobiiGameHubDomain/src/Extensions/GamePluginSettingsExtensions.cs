/*
 * Turns one feature entry from gamehub.json into a Unity feature bound to the given plugin
 * settings. An entry is either a bare feature name or a JSON object whose first property names the
 * feature and may carry a value. Unrecognised names and unusable entries return null, so callers
 * must skip nulls.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Domain.UnityFeatures;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.GameHub.Domain.Extensions
{
    public static class GamePluginSettingsExtensions
    {
        public static IFeature CreateFeature(this GamePluginSettings @this, object data,
            ILogger logger)
        {
            // Stays null for a bare-string entry, so features that take a value fall back to their
            // default.
            JToken value = null;
            var featureName = data as string;
            if (featureName == null)
            {
                // Only the first property counts: {"CenterKey": 5} gives the name CenterKey and
                // the value 5. An empty object, or data that is neither a string nor a JObject,
                // returns null.
                var first = (data as JObject)?.Properties().FirstOrDefault();
                if (first == null) return null;
                featureName = first.Name;
                value = first.Value;
            }

            switch (featureName)
            {
                // Paired labels accept alternate spellings of the same feature name.
                case "CleanUI":
                case "CleanUi":
                    return new UnityCleanUiFeature(@this);
                case "ExtendedView":
                    return new UnityExtendedViewFeature(@this);
                case "AimAtGaze":
                    return new UnityAimAtGazeFeature(@this);
                case "InteractAtGaze":
                    return new UnityInteractAtGazeFeature(@this);
                case "RadialMenus":
                    return new UnityRadialMenusFeature(@this);
                case "CenterKey":
                case "CenterAtGaze":
                case "ZoomKey":
                    // A value that cannot be read as an int is logged and, like a missing value,
                    // gives -1.
                    if (value != null)
                        try
                        {
                            return new UnityCenterAtGazeFeature(@this, logger, value.Value<int>());
                        }
                        catch (Exception ex)
                        {
                            logger.Write(LogEntrySeverity.Error, ex, "Could not parse CenterAtGaze data from gamehub.json.");
                        }

                    return new UnityCenterAtGazeFeature(@this, logger, -1);
                case "ZoomAtGaze":
                    return new UnityZoomAtGazeFeature(@this);
                case "FireAtGaze":
                    return new UnityFireAtGazeFeature(@this);
                case "GazeAwareEnabled":
                case "GazeAware":
                    return new UnityGazeAwareFeature(@this);
                case "FlashlightAtGaze":
                case "FlashlightAtGazeEnabled":
                    return new UnityFlashlightAtGazeFeature(@this);
                default:
                    return null;
            }
        }
    }
}
