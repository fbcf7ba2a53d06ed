/*
 * Profile record holding a named set of feature settings and a hotkey for one game, with a helper
 * that derives a name not already in use.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.RegularExpressions;

namespace Tobii.GameHub.Next.Core.Model;

public sealed record GameSettingsProfile(
    GameSettingsProfileId Id,
    GameId GameId,
    string Name,
    HotkeySettings Hotkey,
    IImmutableDictionary<FeatureId, FeatureSettings> FeatureSettings)
{
    public ExternalGameSettingsProfile ToExternalGameSettingsProfile()
    {
        return new ExternalGameSettingsProfile(this.GameId, this.FeatureSettings);
    }

    public static string MakeUniqueName(string desiredName, IReadOnlyCollection<string> otherNames)
    {
        if (!otherNames.Contains(desiredName))
        {
            return desiredName;
        }
        else
        {
            // A trailing _number is continued rather than stacked: with Race and Race_1 taken,
            // Race yields Race_2; with Race_3 taken, Race_3 yields Race_4.
            var m = new Regex("^(?<name>.+)_(?<number>[0-9]+)$").Match(desiredName);
            var baseName = desiredName;
            var n = 1;
            // A suffix too large for int fails to parse, so the whole name becomes the base and _1
            // is appended.
            if (m.Success && int.TryParse(m.Groups["number"].Value, out var number))
            {
                baseName = m.Groups["name"].Value;
                n = number;
            }
            var newName = $"{baseName}_{n}";
            while (otherNames.Contains(newName))
            {
                n++;
                newName = $"{baseName}_{n}";
            }
            return newName;
        }
    }
}

public record struct GameSettingsProfileId(System.Guid Value);
