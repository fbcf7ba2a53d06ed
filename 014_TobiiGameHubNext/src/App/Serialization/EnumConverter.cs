/*
 * Reads and writes a non-flags enum as its member name string, and reads a null or blank JSON
 * string as null.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace Tobii.GameHub.Next.App.Serialization
{
    public class EnumConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value?.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var text = serializer.Deserialize<string>(reader);

            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            // Enum.Parse is case-sensitive here and throws for a name the enum does not define,
            // which aborts the enclosing deserialization.
            return Enum.Parse(objectType, text);
        }

        public override bool CanConvert(Type objectType) => objectType.IsEnum && !objectType.GetCustomAttributes(typeof(FlagsAttribute), false).Any();
    }
}
