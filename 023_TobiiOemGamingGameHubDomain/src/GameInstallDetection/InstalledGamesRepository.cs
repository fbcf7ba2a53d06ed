/*
 * Keeps lookup tables of installed games built from two detectors, the Windows uninstall registry
 * scan and the Steam library scan, each keyed by names normalized through the injected string
 * equalizer. InitializeAsync must run before GetByQuery, because it creates both tables. A query
 * is matched first by its uninstall name against the registry table, then by its display name
 * against the Steam table. Query strings are normalized once and memoized.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using Tobii.Common.Logging;

namespace Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection
{
    [ExcludeFromCodeCoverage]
    public class InstalledGamesRepository : IInstalledApplicationsRepository
    {
        private readonly IApplicationInstallationDetector _uninstallDetector;
        private readonly IApplicationInstallationDetector _steamDetector;
        private readonly IStringEqualizer _stringEqualizer;
        /// <summary>
        /// Maps raw query strings to their normalized form so that repeated queries skip the
        /// equalizer; entries are only ever added.
        /// </summary>
        private readonly Dictionary<string, string> _equalizedStringsCache;

        /// <summary>
        /// Both tables stay null until InitializeAsync runs, and each later call replaces them
        /// wholesale.
        /// </summary>
        private Dictionary<string, IInstalledApplicationInformation> _uninstallCache;
        private Dictionary<string, IInstalledApplicationInformation> _steamCache;

        public InstalledGamesRepository(UninstallRegistryDetector uninstallDetector,
                                        SteamGameInstallationDetector steamDetector,
                                        IStringEqualizer stringEqualizer)
        {
            _uninstallDetector = uninstallDetector;
            _steamDetector = steamDetector;
            _stringEqualizer = stringEqualizer;
            _equalizedStringsCache = new Dictionary<string, string>();
        }

        public async Task InitializeAsync()
        {
            _uninstallCache = new Dictionary<string, IInstalledApplicationInformation>();
            if (_uninstallDetector.CanRun)
            {
                var uninstallData = await _uninstallDetector.FindApplicationsAsync();
                PopulateDictionaryIgnoreDuplicates(uninstallData, _uninstallCache);
            }

            _steamCache = new Dictionary<string, IInstalledApplicationInformation>();
            if (_steamDetector.CanRun)
            {
                var steamData = await _steamDetector.FindApplicationsAsync();
                if (steamData != null)
                {
                    PopulateDictionaryIgnoreDuplicates(steamData, _steamCache);
                }
                else
                {
                    this.LogInfo("Steam game detector did not return anything");
                }
            }
            else
            {
                this.LogInfo("Could not find valid Steam install path in registry");
            }
        }

        /// <summary>
        /// The first entry for each normalized name wins and later ones are dropped. With an
        /// equalizer that strips punctuation and upper-cases, Foo: Bar and FOO BAR both map to
        /// FOOBAR, and only the first is kept.
        /// </summary>
        private void PopulateDictionaryIgnoreDuplicates(IEnumerable<IInstalledApplicationInformation> source, Dictionary<string, IInstalledApplicationInformation> target)
        {
            foreach (var appInfo in source)
            {
                var equalizedName = _stringEqualizer.Process(appInfo.Name);
                if (!target.ContainsKey(equalizedName))
                {
                    target.Add(equalizedName, appInfo);
                }
            }
        }

        public IInstalledApplicationInformation GetByQuery(IInstallQuery query)
        {
            if (!string.IsNullOrEmpty(query?.UninstallName))
            {
                string hash = GetEqualizedStringHash(query.UninstallName);

                _uninstallCache.TryGetValue(hash, out var value);
                // A registry hit counts only if its install directory still exists; otherwise the
                // lookup falls through to the Steam table. Steam entries are not rechecked here,
                // because the Steam detector checked their folders when scanning.
                if (value != null && Directory.Exists(value.InstallPath))
                {
                    return value;
                }
            }

            if (!string.IsNullOrEmpty(query?.DisplayName))
            {
                string hash = GetEqualizedStringHash(query.DisplayName);

                _steamCache.TryGetValue(hash, out var value);
                if (value != null)
                {
                    return value;
                }
            }

            return null;
        }

        private string GetEqualizedStringHash(string input)
        {
            string result;
            if (!_equalizedStringsCache.TryGetValue(input, out result))
            {
                result = _stringEqualizer.Process(input);
                _equalizedStringsCache.Add(input, result);
            }
            return result;
        }
    }
}
