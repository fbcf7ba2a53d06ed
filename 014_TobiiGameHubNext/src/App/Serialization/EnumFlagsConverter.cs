/*
 * Reads and writes a [Flags] enum as a JSON array of member names instead of a number, with null
 * mapping to null in both directions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace Tobii.GameHub.Next.App.Serialization
{
    public class EnumFlagsConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var val = value as Enum;

            if (val == null)
            {
                serializer.Serialize(writer, null);
                return;
            }

            // Get all (non-zero) flags.
            var list = new List<string>();

            // Every defined member whose bits are all set is listed, composite members included,
            // and the zero member is skipped. For None=0, A=1, B=2, AB=3, the value 3 writes
            // ["A","B","AB"] and the value 0 writes [].
            foreach (Enum f in Enum.GetValues(value.GetType()))
            {
                if (val.HasFlag(f) && !object.Equals(f, Enum.ToObject(value.GetType(), 0)))
                {
                    list.Add(f.ToString());
                }
            }

            serializer.Serialize(writer, list);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var list = serializer.Deserialize<List<string>>(reader);

            if (list == null)
            {
                return null;
            }

            // Each name is parsed, converted through the enum's underlying type to a 64-bit value
            // and OR-ed in. So ["A","B","AB"] reads back as 3, an empty array reads as 0, and an
            // unknown name throws.
            ulong value = 0;

            foreach (var flagName in list)
            {
                value |= Convert.ToUInt64(
                    Convert.ChangeType(
                        Enum.Parse(objectType, flagName),
                        Enum.GetUnderlyingType(objectType),
                        CultureInfo.InvariantCulture
                    )
                );
            }

            return Enum.ToObject(objectType, value);
        }

        public override bool CanConvert(Type objectType) => objectType.IsEnum && objectType.GetCustomAttributes(typeof(FlagsAttribute), false).Any();
    }
}
