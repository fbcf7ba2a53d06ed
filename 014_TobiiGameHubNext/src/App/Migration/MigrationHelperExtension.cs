using System.Linq;
using Newtonsoft.Json.Linq;
namespace Tobii.GameHub.Next.App.Migration {
    public static class MigrationHelperExtension {
        /// <summary>
        /// Returns the feature setting object by name or null if not found.
        /// </summary>
        public static JObject? GetFeatureSetting(this JObject feature, string name) {
            // Returns the first setting whose string "Id" equals name; non-object entries are
            // skipped, and a missing array gives null.
            return feature.GetArrayOrNull("FeatureSettings")?.OfType<JObject>().FirstOrDefault(setting => setting.GetStringOrNull("Id") == name);
        }

        /// <summary>
        /// Returns the given property as array or an empty array if not an array.
        /// </summary>
        public static JArray GetArrayOrEmpty(this JObject? obj, string property) {
            // Returns the stored array itself, so changes to it alter obj; only the fallback is a
            // new, detached array.
            if (obj?.TryGetValue(property, out var jToken) == true && jToken is JArray jArray) {
                return jArray;
            }
            return new JArray();
        }

        /// <summary>
        /// Returns the given property as array or null if not present/not an array
        /// </summary>
        public static JArray? GetArrayOrNull(this JObject? obj, string property) {
            if (obj?.TryGetValue(property, out var jToken) == true && jToken is JArray jArray) {
                return jArray;
            }
            return null;
        }

        /// <summary>
        /// Returns the value for a given property as bool or the given default value if it isn't present/not a bool
        /// </summary>
        public static bool GetBooleanOrDefault(this JObject? obj, string property, bool defaultValue) {
            // Only a real JSON boolean counts; a string such as "true" gives the default.
            if (obj?.TryGetValue(property, out var jToken) == true && jToken.Type == JTokenType.Boolean) {
                return (bool)jToken;
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns the value for a given property as string or null if not present/not a string
        /// </summary>
        public static string? GetStringOrNull(this JObject? obj, string property) {
            // Numbers and other token types are not converted to text; they give null.
            if (obj?.TryGetValue(property, out var jToken) == true && jToken.Type == JTokenType.String) {
                return (string)jToken!;
            }
            return null;
        }

        /// <summary>
        /// Returns the value for a given property as integer or null if not present/not an integer
        /// </summary>
        public static int? GetIntegerOrNull(this JObject? obj, string property) {
            // The token type must be Integer, so a value stored as 3.0 gives null.
            if (obj?.TryGetValue(property, out var jToken) == true && jToken.Type == JTokenType.Integer) {
                // Values outside the int range make this cast throw.
                return (int)jToken;
            }
            return null;
        }

        /// <summary>
        /// Returns the value for a given property as float or the given default value if it isn't present/not a float
        /// </summary>
        public static float GetFloatOrDefault(this JObject? obj, string property, float defaultValue) {
            // An integer token such as 1 is not a Float token and gives the default, not 1.0.
            if (obj?.TryGetValue(property, out var jToken) == true && jToken.Type == JTokenType.Float) {
                return (float)jToken;
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns the given property as an object or null if not present/not an object.
        /// </summary>
        public static JObject? GetJObject(this JObject? obj, string property) {
            if (obj?.TryGetValue(property, out var jToken) == true && jToken is JObject jObject) {
                return jObject;
            }
            return null;
        }
    }
}
