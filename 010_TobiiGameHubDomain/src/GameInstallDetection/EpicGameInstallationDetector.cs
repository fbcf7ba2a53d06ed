/*
 * Lists games installed through the Epic launcher by reading the JSON manifests in the Manifests
 * folder under the path the Epic path provider returns. A manifest becomes one InstalledGameInfo
 * when it parses and its InstallLocation names an existing directory; unreadable or malformed
 * manifests are skipped silently. Returns null when the launcher path or the Manifests folder
 * cannot be found, but an empty list when the folder has no usable manifests, so callers must
 * handle both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Tobii.Gaming.Common.Net;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.Gaming.Common.Net.Extensions;
using Tobii.GameHub.Next.Infrastructure.FileSystem;

namespace Tobii.GameHub.Domain.GameInstallDetection
{
    public class EpicGameInstallationDetector : IGameInstallationDetector
    {
        private readonly IReadOnlyFileSystem _fileSystem;
        private readonly IApplicationPathProvider _applicationPathProvider;
        private readonly ILogger _logger;

        public EpicGameInstallationDetector(IReadOnlyFileSystem fileSystem, IEpicApplicationPathProvider applicationPathProvider, ILogger logger)
        {
            _fileSystem = fileSystem;
            _applicationPathProvider = applicationPathProvider;
            _logger = logger;
        }

        public async Task<ICollection<IInstalledApplicationInformation>> FindApplicationsAsync()
        {
            var games = new List<IInstalledApplicationInformation>();

            // Null or empty here means the registry lookup found neither the key nor the value.
            var epicFolder = await _applicationPathProvider.FindPathAsync();

            if (string.IsNullOrEmpty(epicFolder))
            {
                _logger.Write(LogEntrySeverity.Warning, $"Epic installation not found.");
                return null;
            }

            epicFolder = Path.Combine(epicFolder, "Manifests");

            IReadOnlyDirectory manifestDirectory;
            if (string.IsNullOrEmpty(epicFolder) ||
                (manifestDirectory = _fileSystem.FindDirectory(epicFolder)) == null)
            {
                _logger.Write(LogEntrySeverity.Warning, $"Epic Manifests dir not found.");
                return null;
            }

            var manifestFiles = manifestDirectory.GetContainedFiles().ToList();
            // Only logs; the loop below then runs zero times and an empty list is returned.
            if (manifestFiles.IsEmpty())
            {
                _logger.Write(LogEntrySeverity.Warning, $"No epic manifests found");
            }
            foreach (var file in manifestFiles)
            {
                JObject json;
                try
                {
                    // Any read or parse error on one file skips only that file, so the remaining
                    // manifests are still examined.
                    json = JObject.Parse(await file.ReadAllTextAsync(Encoding.UTF8));
                }
                catch (Exception)
                {
                    continue;
                }

                if (json != null)
                {
                    // A missing token is replaced by an empty string token, so Value<string>()
                    // yields "" rather than throwing, and a game without DisplayName is still
                    // added with an empty name.
                    var displayName = (json.SelectToken("DisplayName") ?? "").Value<string>();
                    var installLocation = (json.SelectToken("InstallLocation") ?? "").Value<string>();
                    // Manifests left behind for games whose folder no longer exists are dropped
                    // here.
                    if (!string.IsNullOrEmpty(installLocation) && _fileSystem.DirectoryExists(installLocation))
                    {
                        var applicationInfo = new InstalledGameInfo(displayName);
                        applicationInfo.InstallPath.Add(installLocation);
                        games.Add(applicationInfo);
                    }
                }
            }

            return games;
        }
    }
}
