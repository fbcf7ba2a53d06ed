/*
 * Stores a FloatRange as the two-element array [minimum, maximum], and a null range as null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.App.Serialization
{
    public class FloatRangeConverter : JsonConverter<FloatRange?>
    {
        public override void WriteJson(JsonWriter writer, FloatRange? value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value == null ? null : new List<float> { value.Value.Minimum, value.Value.Maximum });
        }

        public override FloatRange? ReadJson(JsonReader reader, System.Type objectType, FloatRange? existingValue,
            bool hasExistingValue, JsonSerializer serializer)
        {
            var list = serializer.Deserialize<List<float>>(reader);

            // An array of any other length, such as [0.5], reads as null rather than failing, and
            // the order of the two values is not checked.
            if (list == null || list.Count != 2)
            {
                return null;
            }

            return new FloatRange(list[0], list[1]);
        }
    }
}
