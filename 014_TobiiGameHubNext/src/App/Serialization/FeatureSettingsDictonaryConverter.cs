/*
 * Writes the feature settings map as a JSON object keyed by each FeatureId's string value. On
 * read, each entry is built as the concrete FeatureSettings subtype registered for its key.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.App.Serialization
{
    public class FeatureSettingsDictonaryConverter : JsonConverter<IImmutableDictionary<FeatureId, FeatureSettings>>
    {
        public override void WriteJson(JsonWriter writer, IImmutableDictionary<FeatureId, FeatureSettings> value,
            JsonSerializer serializer)
        {
            serializer.Serialize(writer, value?.ToDictionary(kvp => kvp.Key.Value, kvp => kvp.Value));
        }

        public override IImmutableDictionary<FeatureId, FeatureSettings> ReadJson(JsonReader reader, System.Type objectType,
            IImmutableDictionary<FeatureId, FeatureSettings> existingValue, bool hasExistingValue,
            JsonSerializer serializer)
        {
            var dictionary = serializer.Deserialize<Dictionary<string, JObject>>(reader);

            if (dictionary == null)
            {
                return null;
            }

            // Entries whose key has no registered type in FeatureSettings.AllTypes are dropped
            // without error, so they are simply absent from the returned map.
            return dictionary
                .Where(kvp => FeatureSettings.AllTypes.ContainsKey(kvp.Key))
                .ToImmutableDictionary(
                    kvp => new FeatureId(kvp.Key),
                    kvp => (FeatureSettings) kvp.Value.ToObject(FeatureSettings.AllTypes[kvp.Key], serializer));
        }
    }
}
