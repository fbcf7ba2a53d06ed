/*
 * Holds a game's catalogue data as an immutable record: text fields, links, a release time, string
 * lists, compatibility flags and a ranking. CreateDefault builds an entry from only an id and a
 * title. Every other member gets an empty or zero value, so the record holds no nulls from this
 * path.
 */
using System;
using System.Collections.Immutable;

namespace Tobii.GameHub.Next.Core.Model;

public record GameInfo(
    GameId Id,
    string Title,
    string Description,
    string DescriptionHorizon,
    string Content,
    string Url,
    DateTimeOffset ReleaseDate,
    string CoverImageUrl,
    IImmutableList<string> Genres,
    IImmutableList<string> Features,
    IImmutableList<string> Developers,
    IImmutableList<string> Publishers,
    bool IsSourceIntegrated,
    bool HorizonCompatibility,
    bool HorizonD2CCompatibility,
    int Ranking,
    bool IsFree,
    IImmutableList<string> AgeRating,
    string StoreName,
    string StoreUrl
)
{
    /// <summary>
    /// Only the id and title are needed. Callers can fill in other members later with a with
    /// expression.
    /// </summary>
    public static GameInfo CreateDefault(
        GameId id,
        string title
    )
    {
        // ReleaseDate uses the DateTimeOffset default, and the empty lists are ImmutableArray
        // values passed as IImmutableList.
        return new GameInfo(
            Id: id,
            Title: title,
            Description: string.Empty,
            DescriptionHorizon: string.Empty,
            Content: string.Empty,
            Url: string.Empty,
            ReleaseDate: default,
            CoverImageUrl: string.Empty,
            Genres: ImmutableArray<string>.Empty,
            Features: ImmutableArray<string>.Empty,
            Developers: ImmutableArray<string>.Empty,
            Publishers: ImmutableArray<string>.Empty,
            IsSourceIntegrated: false,
            HorizonCompatibility: false,
            HorizonD2CCompatibility: false,
            Ranking: 0,
            IsFree: false,
            AgeRating: ImmutableArray<string>.Empty,
            StoreName: string.Empty,
            StoreUrl: string.Empty
        );
    }
}
