/*
 * Immutable record that pairs a game id with that game's settings for each feature.
 */
using System.Collections.Immutable;

namespace Tobii.GameHub.Next.Core.Model
{
    public sealed record ExternalGameSettingsProfile(
        GameId GameId, IImmutableDictionary<FeatureId, FeatureSettings> FeatureSettings);
}
