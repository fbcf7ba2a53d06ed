/*
 * Stores SensitivityGradientSettings as a compact four-element JSON float array, ordered exponent,
 * inflection point, start point and end point, and rebuilds the settings from such an array.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.App.Serialization {
    public class SensitivityGradientSettingsConverter : JsonConverter<SensitivityGradientSettings?> {
        public override void WriteJson(JsonWriter writer, SensitivityGradientSettings? value, JsonSerializer serializer) {
            serializer.Serialize(
                writer,
                value is { } v
                    ? new List<float>
                    {
                        v.Exponent,
                        v.InflectionPoint,
                        v.StartPoint,
                        v.EndPoint
                    }
                    : null);
        }

        public override SensitivityGradientSettings? ReadJson(
            JsonReader reader,
            Type objectType,
            SensitivityGradientSettings? existingValue,
            bool hasExistingValue,
            JsonSerializer serializer) {
            var json = serializer.Deserialize<List<float>>(reader);
            // Null or any other length yields null settings. For example, [2, 0.5, 0, 1] passes 2,
            // 0.5, 0 and 1 to the constructor in that order, while a three-element array is
            // dropped.
            if (json == null || json.Count != 4) {
                return null;
            }

            return new SensitivityGradientSettings(json[0], json[1], json[2], json[3]);
        }
    }
}
