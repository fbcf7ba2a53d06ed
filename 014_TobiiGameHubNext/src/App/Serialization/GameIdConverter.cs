/*
 * Converts a GameId to and from a bare JSON number, writing its Value or null and reading the
 * token back as a nullable integer.
 */
using System;
using Newtonsoft.Json;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.App.Serialization {
    public class GameIdConverter : JsonConverter<GameId?> {
        public override void WriteJson(JsonWriter writer, GameId? value, JsonSerializer serializer) {
            serializer.Serialize(writer, value?.Value);
        }

        public override GameId? ReadJson(
            JsonReader reader,
            Type objectType,
            GameId? existingValue,
            bool hasExistingValue,
            JsonSerializer serializer) {
            var gid = serializer.Deserialize<int?>(reader);
            // A JSON null yields a null GameId instead of an id wrapped around a default number.
            if (gid == null) {
                return null;
            }

            return new GameId(gid.Value);
        }
    }
}
