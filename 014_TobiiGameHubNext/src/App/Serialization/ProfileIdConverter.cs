/*
 * Converts a GameSettingsProfileId to and from the JSON form of its Guid value, giving null in
 * either direction when the id is missing.
 */
using System;
using Newtonsoft.Json;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.App.Serialization {
    public class ProfileIdConverter : JsonConverter<GameSettingsProfileId?> {
        public override void WriteJson(JsonWriter writer, GameSettingsProfileId? value, JsonSerializer serializer) {
            serializer.Serialize(writer, value?.Value);
        }

        public override GameSettingsProfileId? ReadJson(
            JsonReader reader,
            Type objectType,
            GameSettingsProfileId? existingValue,
            bool hasExistingValue,
            JsonSerializer serializer) {
            // Only JSON null takes the early return. Any value that deserializes as a Guid is
            // wrapped in a new id.
            var guid = serializer.Deserialize<Guid?>(reader);
            if (guid == null) {
                return null;
            }
            
            return new GameSettingsProfileId(guid.Value);
        }
    }
}
