/*
 * Gathers installed applications from a set of detectors and answers install-folder lookups by
 * application name. RefreshAsync runs every detector at once, collapses each detector's results by
 * name hash, and replaces the cached list that GetAll and both lookup methods read. Lookups hash
 * names with the same CachedHashTable, so a query matches any cached name the equalizer treats as
 * equal. Lookups only see what the last completed refresh stored; before the first refresh the
 * cache is empty.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tobii.Gaming.Common.Net.Extensions;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Tobii.GameHub.Domain.Extensions;
using Tobii.Gaming.Common.Net.Abstractions;
using Path = System.IO.Path;

namespace Tobii.GameHub.Domain.GameInstallDetection
{
    public class InstalledApplicationRepository : IInstalledApplicationsRepository
    {
        private IEnumerable<IGameInstallationDetector> _detectors;
        /// <summary>
        /// Shared by collapsing and lookup, so both sides derive keys from names the same way.
        /// </summary>
        private readonly CachedHashTable<string> _equalizedStringsCache;
        private readonly ILogger _logger;
        private IEnumerable<IInstalledApplicationInformation> _installedApplicationInformationCache;

        public InstalledApplicationRepository(
            IEnumerable<IGameInstallationDetector> detectors,
            IEqualizer<string> stringEqualizer,
            ILogger logger
        )
        {
            _detectors = detectors;
            _equalizedStringsCache = new CachedHashTable<string>(stringEqualizer);
            _logger = logger;

            this._installedApplicationInformationCache = new List<IInstalledApplicationInformation>();
        }

        public async Task RefreshAsync()
        {
            // If any detector throws, the await rethrows before the assignment below, so the
            // previous cache stays in place; a detector returning null contributes nothing.
            var applications = (await Task.WhenAll(_detectors.Select(detector => detector.FindApplicationsAsync()))).SelectMany(
                result => PopulateDictionaryIgnoreDuplicates(result).Values
            ).ToList();

            _installedApplicationInformationCache = new List<IInstalledApplicationInformation>().Merge(applications);
        }

        public IEnumerable<IInstalledApplicationInformation> GetAll()
        {
            return _installedApplicationInformationCache;
        }

        /// <summary>
        /// Keeps the first entry seen for each name hash and folds the install paths of later
        /// entries with that hash into it via AddUnique, so the kept detector object is modified.
        /// Null input yields an empty dictionary.
        /// </summary>
        private Dictionary<string, IInstalledApplicationInformation> PopulateDictionaryIgnoreDuplicates(IEnumerable<IInstalledApplicationInformation> installedApplications)
        {
            var result = new Dictionary<string, IInstalledApplicationInformation>();
            installedApplications?.ForEach(
                installedApplication =>
                {
                    var hash = _equalizedStringsCache.Hash(installedApplication.Name);

                    if (!result.ContainsKey(hash))
                    {
                        result.Add(hash, installedApplication);
                        return;
                    }

                    foreach (KeyValuePair<string, IInstalledApplicationInformation> info in result.Where(
                        info => info.Key.Equals(hash)
                    ))
                    {
                        info.Value.InstallPath.AddUnique(installedApplication.InstallPath);
                    }
                }
            );

            return result;
        }

        /// <summary>
        /// Returns null for a null or empty query, otherwise the first cached entry whose name
        /// hashes equal to the query's; further matches are ignored.
        /// </summary>
        private IInstalledApplicationInformation GetByQuery(string query)
        {
            if (query.IsNullOrEmpty())
            {
                return null;
            }

            List<IInstalledApplicationInformation> queryResult = new List<IInstalledApplicationInformation>();
            var currentQueryHash = _equalizedStringsCache.Hash(query);

            queryResult.Merge(_installedApplicationInformationCache.Where(info => _equalizedStringsCache.Hash(info.Name).Equals(currentQueryHash)).ToList());

            return queryResult.FirstOrDefault();
        }

        public DirectoryInfo[] DetectInstallLocation(IInstallQuery query)
        {
            List<DirectoryInfo> installLocations = new List<DirectoryInfo>();

            bool foundMatch = false;
            // Drains the query term by term and collects the install paths of every matching term,
            // so the query object is used up by this call.
            while (!query.IsEmpty())
            {
                var info = GetByQuery(query.Next());
                if (info.IsNotNull())
                {
                    foundMatch = true;

                    installLocations.AddRange(info.InstallPath.Select(location => new DirectoryInfo(location)));
                }
            }

            // Null means no term matched anything, while an empty array means a match was found
            // but it had no install paths.
            return foundMatch ? installLocations.Distinct().ToArray() : null;
        }

        public DirectoryInfo[] DetectInstallLocationByRegex(string regex)
        {
            var allInstallLocations = new List<DirectoryInfo>();

            var matchingEntries = new List<IInstalledApplicationInformation>();
            // Regex.IsMatch is case-sensitive unless the pattern says otherwise, and an invalid
            // pattern throws ArgumentException.
            matchingEntries.Merge(_installedApplicationInformationCache.Where(
                info => Regex.IsMatch(info.Name, regex)
            ).ToList());

            bool foundMatch = !matchingEntries.IsEmpty();

            allInstallLocations.AddRange(
                matchingEntries.SelectMany(
                    appInfo => appInfo.InstallPath,
                    (_, installPathElem) => new DirectoryInfo(installPathElem)
                )
                );

            // As with DetectInstallLocation, null means no name matched at all.
            return foundMatch ? allInstallLocations.Distinct().ToArray() : null;
        }
    }
}
