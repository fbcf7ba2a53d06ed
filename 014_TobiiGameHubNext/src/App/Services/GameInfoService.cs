/*
 * Builds the app's game catalogue from a search index response, falling back to a locally written
 * cache file and then to a file shipped with the application. LoadAllGameInfosAsync asks
 * LoadGameListAsync for the raw "hits" JSON array, then maps each hit into a GameInfo, defaulting
 * every missing field rather than failing. Descriptions and content are picked per game by walking
 * the culture priority list built once in the constructor and shared by every load. A successful
 * online fetch overwrites the cache, so later offline loads see that same data.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Core.ServiceInterfaces;
using Tobii.GameHub.Next.Infrastructure.FileSystem;
using Tobii.GameHub.Next.Infrastructure.RestApi;

namespace Tobii.GameHub.Next.App.Services;

public class GameInfoService : IGameInfoService
{
    /// <summary>
    /// Queried once per online load; the whole raw response is what ends up in the cache file.
    /// </summary>
    private readonly IRestApiEndpoint _algoliaEndpoint;

    private readonly IReadOnlyFileAccessor _defaultGamesFile;
    /// <summary>
    /// Written only after an online response parses into an object holding a "hits" array, so a
    /// failed or malformed fetch never replaces a usable cache.
    /// </summary>
    private readonly IFileAccessor _cacheFile;

    /// <summary>
    /// The language code strings for the user's culture ordered by priority.
    /// For instance: [ "sv-SE", "sv" ] for the Swedish language in Sweden, or
    /// [ "en-US", "en" ] for American English.
    /// </summary>
    private readonly List<string> _languageKeysOrderedByPriority;

    /// <summary>
    /// Creates a new GameInfoService instance.
    /// </summary>
    /// <param name="algoliaEndpoint">Endpoint providing access to Algolia's real-time search service.</param>
    /// <param name="defaultGamesFile">File accessor pointing to cached game info provided with application.</param>
    /// <param name="cacheFile">File accessor providing access to locally cached game info file that the application can update.</param>
    /// <param name="culture">The user's culture. Used to prioritize which game description translation is displayed.</param>
    public GameInfoService(IRestApiEndpoint algoliaEndpoint, IReadOnlyFileAccessor defaultGamesFile, IFileAccessor cacheFile, CultureInfo culture)
    {
        _algoliaEndpoint = algoliaEndpoint;
        _defaultGamesFile = defaultGamesFile;
        _cacheFile = cacheFile;

        var cultureList = new List<CultureInfo>();

        // Walks up the parent chain until a culture repeats; the invariant culture is its own
        // parent, so the loop stops there. For "sv-SE" this collects "sv-SE", "sv" and "", then
        // stops when "" comes back a second time.
        while (cultureList.All(c => c.Name != culture.Name))
        {
            cultureList.Add(culture);
            /*
             * CultureInfo instances are parents in a tree structure. The root element is the
             * invariant culture with a name equal to the empty string "". The next tier would
             * be for instance "en": English regardless of location.
             * The tier after that would for instance be "es-ES": Spanish as spoken in Spain.
             * "es-US" would be a child of "es" since Spanish as spoken in the USA differs
             * sufficiently.
             */
            culture = culture.Parent;
        }

        // Drops the invariant culture's empty name. If the user's culture is itself invariant, the
        // list is empty and every localized lookup below misses, leaving only the top-level
        // fields.
        _languageKeysOrderedByPriority = cultureList
            .Where(c => !string.IsNullOrEmpty(c.Name))
            .Select(c => c.Name)
            .ToList();
    }

    /// <summary>
    /// Returns an empty list, never null, when no source yields a "hits" array.
    /// </summary>
    public async Task<IEnumerable<GameInfo>> LoadAllGameInfosAsync(bool fetchOnline)
    {
        var games = new List<GameInfo>();
        var list = await LoadGameListAsync(fetchOnline);
        if (list is not null)
        {
            foreach (var entry in list)
            {
                // A missing "locales" object becomes an empty dictionary, so the lookups below
                // simply miss instead of throwing.
                var locales = entry["locales"]?.ToObject<ImmutableDictionary<string, Locale>>()
                              ?? ImmutableDictionary<string, Locale>.Empty;

                // Takes the first non-null value in priority order. With keys ["sv-SE", "sv"], if
                // "sv-SE" is absent or has no description but "sv" has one, the "sv" text wins.
                var description = _languageKeysOrderedByPriority
                    .Select(key => locales.TryGetValue(key, out var locale) ? locale.Description : null)
                    .FirstOrDefault(d => d is not null);
                var descriptionHorizon = _languageKeysOrderedByPriority
                    .Select(key => locales.TryGetValue(key, out var locale) ? locale.DescriptionHorizon : null)
                    .FirstOrDefault(d => d is not null);

                // Missing scalar fields fall back to defaults: id 0, empty strings, false and 0.
                var gameId = new GameId(entry["id"]?.ToObject<int>() ?? 0);
                var title = entry["title"]?.ToObject<string>() ?? string.Empty;
                // The localized text wins, then the top-level field, then an empty string.
                var gameDescription = description ?? entry["description"]?.ToObject<string>() ?? string.Empty;
                var gameDescriptionHorizon = descriptionHorizon ?? entry["description_horizon"]?.ToObject<string>() ?? string.Empty;

                var msg = string.Empty;

                var url = entry["url"]?.ToObject<string>() ?? string.Empty;

                // The release value is read as Unix seconds; when it is missing, 0 gives the Unix
                // epoch.
                var gameRelease = entry["dates"]?["release"]?.ToObject<long>() ?? 0L;
                var release = DateTimeOffset.FromUnixTimeSeconds(gameRelease);
                var tilePackshot = entry["images"]?["packshot"]?.ToObject<string>() ?? string.Empty;
                var categories = entry["genres"]?.ToObject<List<string>>()?.ToImmutableArray()
                                 ?? ImmutableArray<string>.Empty;
                var gameFeatures = entry["features"]?.ToObject<List<string>>()?.ToImmutableArray()
                                 ?? ImmutableArray<string>.Empty;
                var gameDevelopers = entry["developers"]?.ToObject<List<string>>()?.ToImmutableArray()
                                   ?? ImmutableArray<string>.Empty;
                var gamePublishers = entry["publishers"]?.ToObject<List<string>>()?.ToImmutableArray()
                                   ?? ImmutableArray<string>.Empty;

                // Absence of either the parent object or the nested key yields false.
                var gameSourceIntegrated = entry["misc"]?["source_integrated"]?.ToObject<bool>() ?? false;
                var gameHorizon = entry["compatibility"]?["horizon"]?.ToObject<bool>() ?? false;
                var gameHorizonD2C = entry["compatibility"]?["horizon_d2c"]?.ToObject<bool>() ?? false;
                var rankingPageViews = entry["ranking"]?["page_views"]?.ToObject<int>() ?? 0;
                var gameFree = entry["free"]?.ToObject<bool>() ?? false;

                var ageRatings = entry["age_ratings"]?.ToObject<List<string>>()?.ToImmutableArray()
                               ?? ImmutableArray<string> .Empty;

                var storeName = entry["store"]?["name"]?.ToObject<string>() ?? string.Empty;
                var storeUrl = entry["store"]?["url"]?.ToObject<string>() ?? string.Empty;

                var gameInfo = new GameInfo(
                    gameId,
                    title,
                    gameDescription,
                    gameDescriptionHorizon,
                    msg,
                    url,
                    release,
                    tilePackshot,
                    categories,
                    gameFeatures,
                    gameDevelopers,
                    gamePublishers,
                    gameSourceIntegrated,
                    gameHorizon,
                    gameHorizonD2C,
                    rankingPageViews,
                    gameFree,
                    ageRatings,
                    storeName,
                    storeUrl);

                // Priority runs across all culture keys for localized Content first, only then for
                // localized ContentHorizon, then the top-level "content", then the chosen
                // descriptions. A German Content entry therefore beats an English ContentHorizon
                // even if English ranks higher.
                var content = _languageKeysOrderedByPriority
                    .Select(key => locales.TryGetValue(key, out var locale) ? locale.Content : null)
                    .FirstOrDefault(d => d is not null)
                              ?? _languageKeysOrderedByPriority
                                  .Select(key => locales.TryGetValue(key, out var locale) ? locale.ContentHorizon : null)
                                  .FirstOrDefault(d => d is not null)
                              ?? (entry["content"]?.ToObject<string>()
                                  ?? description ?? descriptionHorizon ?? gameInfo.Description ?? gameInfo.DescriptionHorizon ?? string.Empty);

                // Content is added after construction by copying the record with that one property
                // set.
                gameInfo = gameInfo with
                {
                    Content = content
                };

                games.Add(gameInfo);
            }
        }

        return games;
    }

    private async Task<JArray?> LoadGameListAsync(bool fetchOnline)
    {
        // Goes online when asked to or when no cache exists yet; otherwise it reads straight from
        // the cache file.
        if (fetchOnline || !_cacheFile.Exists)
        {
            JArray? hits = null;
            try
            {
                // Limits the response to these attributes; the parsing loop reads most of them by
                // these same keys.
                var fields = string.Join(
                    ",",
                    "id",
                    "title",
                    "compatibility",
                    "description",
                    "description_horizon",
                    "content",
                    "content_horizon",
                    "url",
                    "dates",
                    "images",
                    "genres",
                    "features",
                    "developers",
                    "publishers",
                    "misc",
                    "ranking",
                    "free",
                    "age_ratings",
                    "store",
                    "locales");
                // Requests a single page of up to 1000 hits, so any entries beyond that are not
                // returned.
                var response = await _algoliaEndpoint.GetAsync($"attributesToRetrieve={fields}&hitsPerPage=1000");
                if (response.IsSuccess)
                {
                    var responseString = await response.ReadContentAsStringAsync();
                    // The full response text is cached, not just the array, so the cache read
                    // below can parse it the same way.
                    if (JToken.Parse(responseString) is JObject obj
                        && obj["hits"] is JArray h)
                    {
                        hits = h;
                        await _cacheFile.WriteAllTextAsync(responseString, Encoding.UTF8);
                    }
                }
            }
            catch
            {
                // Ignored
            }

            // When the fetch fails, throws or lacks hits, control falls through to the cache and
            // then the default file, even if an online fetch was requested.
            if (hits is not null)
            {
                return hits;
            }
        }

        // A null result means no cache file is available, and this step is skipped.
        var file = _cacheFile.GetFile();
        if (file is not null)
        {
            try
            {
                // Unreadable or malformed cache content is swallowed, and the bundled file is
                // tried next.
                if (JToken.Parse(await file.ReadAllTextAsync(Encoding.UTF8)) is JObject obj
                    && obj["hits"] is JArray h)
                {
                    return h;
                }
            }
            catch
            {
                // Ignored.
            }
        }


        // The read-only bundled list is the last source tried.
        var defaultFile = _defaultGamesFile.GetFile();
        if (defaultFile is not null)
        {
            try
            {
                if (JToken.Parse(await defaultFile.ReadAllTextAsync(Encoding.UTF8)) is JObject obj
                    && obj["hits"] is JArray h)
                {
                    return h;
                }
            }
            catch
            {
                // Ignored.
            }
        }

        // Reached only when no source produced a "hits" array.
        return null;
    }

    /// <summary>
    /// Internal record describing game information for a certain locale.
    /// </summary>
    /// <param name="Description">Short game description.</param>
    /// <param name="DescriptionHorizon">Longer game description.</param>
    /// <param name="Content">Full, detailed game information.</param>
    /// <param name="ContentHorizon">Full, detailed game information but specialized for Tobii Horizon content.</param>
    private record Locale(
        [property: JsonProperty("description")] string Description,
        [property: JsonProperty("description_horizon")]
        string DescriptionHorizon,
        [property: JsonProperty("content")] string Content,
        [property: JsonProperty("content_horizon")]
        string ContentHorizon);
}
