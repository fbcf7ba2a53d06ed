/*
 * Stores a FeatureId as its bare string value: a JSON null maps to a null FeatureId, and any other
 * string is wrapped without checks.
 */
using Newtonsoft.Json;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.App.Serialization
{
    public class FeatureIdConverter : JsonConverter<FeatureId?>
    {
        public override void WriteJson(JsonWriter writer, FeatureId? value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value?.Value);
        }

        public override FeatureId? ReadJson(JsonReader reader, System.Type objectType, FeatureId? existingValue,
            bool hasExistingValue, JsonSerializer serializer)
        {
            var text = serializer.Deserialize<string>(reader);

            if (text == null)
            {
                return null;
            }

            return new FeatureId(text);
        }
    }
}
