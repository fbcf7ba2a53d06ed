// Working replacement for Squirrel.Windows (the app updater): an update manager over a local folder feed.
// Feed: a folder (or file:// URL) holding RELEASES, one "SHA1 <name>-<version>-full.nupkg <size>" a line, and the
// packages; a package is a zip whose lib/<framework>/ folder holds the app's files.
// Install root: the folder the environment variable SQUIRREL_STANDIN_ROOT names, else the parent of the running
// app's "app-<version>" folder. It holds app-<version>/ folders, packages/ and, when SQUIRREL_STANDIN_ROOT is set,
// the Desktop/ and Start Menu/ folders that take the shortcuts (else the user's own).
// Shortcuts are Internet Shortcut (.url) files pointing at the app's executable.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using NuGet;
using Splat;

namespace Squirrel
{
    [Flags]
    public enum ShortcutLocation
    {
        Desktop = 1,
        StartMenu = 2,
    }

    public class ReleaseEntry
    {
        public string SHA1 { get; private set; }
        public string Filename { get; private set; }
        public bool IsDelta { get; private set; }
        public SemanticVersion Version { get; private set; }

        public static ReleaseEntry ParseReleaseEntry(string entry)
        {
            var parts = entry.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 3)
                throw new FormatException("Release entry must be 'SHA1 file size': " + entry);

            // name-1.2.3-full.nupkg: the version is what follows the first '-' that a digit follows
            var fileName = parts[1];
            var stem = Path.GetFileNameWithoutExtension(fileName);
            var isDelta = stem.EndsWith("-delta", StringComparison.OrdinalIgnoreCase);
            if (isDelta || stem.EndsWith("-full", StringComparison.OrdinalIgnoreCase))
                stem = stem.Substring(0, stem.LastIndexOf('-'));
            var split = stem.IndexOf('-');
            while (split >= 0 && (split + 1 >= stem.Length || !char.IsDigit(stem[split + 1])))
                split = stem.IndexOf('-', split + 1);
            if (split < 0)
                throw new FormatException("Release file name holds no version: " + fileName);

            return new ReleaseEntry
            {
                SHA1 = parts[0],
                Filename = fileName,
                IsDelta = isDelta,
                Version = stem.Substring(split + 1).ToSemanticVersion(),
            };
        }
    }

    public class UpdateInfo
    {
        public ReleaseEntry FutureReleaseEntry { get; private set; }
        public List<ReleaseEntry> ReleasesToApply { get; private set; }
        public string PackageDirectory { get; private set; }

        /// <summary>
        /// Releases newer than the current one (all of them when it is null), full packages only, oldest first.
        /// </summary>
        public static UpdateInfo Create(ReleaseEntry currentVersion, IEnumerable<ReleaseEntry> availableReleases, string packageDirectory)
        {
            // Delta packages are never offered, whatever ignoreDeltaUpdates says; Squirrel uses
            // them where it can.
            var newer = availableReleases
                .Where(r => !r.IsDelta && (currentVersion == null || r.Version > currentVersion.Version))
                .OrderBy(r => r.Version)
                .ToList();
            return new UpdateInfo
            {
                FutureReleaseEntry = newer.LastOrDefault() ?? currentVersion,
                ReleasesToApply = newer,
                PackageDirectory = packageDirectory,
            };
        }
    }

    public interface IUpdateManager : IDisposable
    {
        Task<UpdateInfo> CheckForUpdate(bool ignoreDeltaUpdates = false, Action<int> progress = null);
        Task DownloadReleases(IEnumerable<ReleaseEntry> releasesToDownload, Action<int> progress = null);
        Task<string> ApplyReleases(UpdateInfo updateInfo, Action<int> progress = null);
        SemanticVersion CurrentlyInstalledVersion(string executable = null);
        void CreateShortcutsForExecutable(string exeName, ShortcutLocation locations, bool updateOnly, string programArguments, string icon);
        void RemoveShortcutsForExecutable(string exeName, ShortcutLocation locations);
    }

    public static class VersionExtensions
    {
        public static SemanticVersion ToSemanticVersion(this string version) => SemanticVersion.Parse(version);
    }

    public static class UpdateManagerExtensions
    {
        /// <summary>
        /// Checks, downloads and applies the newest release; null when there is nothing newer.
        /// </summary>
        public static async Task<ReleaseEntry> UpdateApp(this IUpdateManager updateManager, Action<int> progress = null)
        {
            var updateInfo = await updateManager.CheckForUpdate(false, progress);
            if (updateInfo.ReleasesToApply.Count == 0)
                return null;

            await updateManager.DownloadReleases(updateInfo.ReleasesToApply, progress);
            await updateManager.ApplyReleases(updateInfo, progress);
            return updateInfo.FutureReleaseEntry;
        }
    }

    public class UpdateManager : IUpdateManager
    {
        private const string RootVariable = "SQUIRREL_STANDIN_ROOT";
        private readonly string _feed;
        private readonly string _rootDirectory;

        public UpdateManager(string urlOrPath)
        {
            _feed = urlOrPath;
            _rootDirectory = RootDirectory();
        }

        public Task<UpdateInfo> CheckForUpdate(bool ignoreDeltaUpdates = false, Action<int> progress = null)
        {
            var current = CurrentlyInstalledVersion();
            if (current == null)
                throw new InvalidOperationException("The running app is not installed in an app-<version> folder; it cannot update.");

            var entries = File.ReadAllLines(Path.Combine(FeedFolder(), "RELEASES"))
                .Where(l => l.Trim().Length > 0)
                .Select(ReleaseEntry.ParseReleaseEntry)
                .ToList();
            var currentEntry = entries.FirstOrDefault(e => e.Version == current)
                               ?? ReleaseEntry.ParseReleaseEntry($"0 app-{current}-full.nupkg 0");
            Log(LogLevel.Info, $"Installed {current}; feed has {string.Join(", ", entries.Select(e => e.Version))}");
            // Progress is reported once, at 100; Squirrel reports it along the way.
            progress?.Invoke(100);
            return Task.FromResult(UpdateInfo.Create(currentEntry, entries, PackagesFolder));
        }

        public Task DownloadReleases(IEnumerable<ReleaseEntry> releasesToDownload, Action<int> progress = null)
        {
            Directory.CreateDirectory(PackagesFolder);
            foreach (var release in releasesToDownload)
            {
                var target = Path.Combine(PackagesFolder, release.Filename);
                File.Copy(Path.Combine(FeedFolder(), release.Filename), target, true);
                string sha1;
                using (var stream = File.OpenRead(target))
                using (var hash = System.Security.Cryptography.SHA1.Create())
                    sha1 = string.Concat(hash.ComputeHash(stream).Select(b => b.ToString("X2")));
                if (!string.Equals(sha1, release.SHA1, StringComparison.OrdinalIgnoreCase))
                {
                    File.Delete(target);
                    throw new InvalidDataException($"Checksum of {release.Filename} does not match the feed.");
                }
            }

            progress?.Invoke(100);
            return Task.CompletedTask;
        }

        public Task<string> ApplyReleases(UpdateInfo updateInfo, Action<int> progress = null)
        {
            // Only FutureReleaseEntry is unpacked and no hooks of the app are run; Squirrel also
            // runs the installed app's update hooks.
            var release = updateInfo.FutureReleaseEntry;
            var appFolder = Path.Combine(_rootDirectory, "app-" + release.Version);
            Directory.CreateDirectory(appFolder);
            using (var zip = ZipFile.OpenRead(Path.Combine(updateInfo.PackageDirectory, release.Filename)))
            {
                foreach (var entry in zip.Entries.Where(e => e.FullName.StartsWith("lib/") && e.Name.Length > 0))
                {
                    // lib/<framework>/<path>
                    var relative = entry.FullName.Split(new[] { '/' }, 3);
                    if (relative.Length < 3)
                        continue;
                    var target = Path.Combine(appFolder, relative[2].Replace('/', Path.DirectorySeparatorChar));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }

            Log(LogLevel.Info, $"Applied {release.Version} to {appFolder}");
            progress?.Invoke(100);
            return Task.FromResult(appFolder);
        }

        /// <summary>
        /// The version in the name of the executable's app-&lt;version&gt; folder (the running app's when none is
        /// given); under SQUIRREL_STANDIN_ROOT the newest app folder there; null when there is none.
        /// </summary>
        public SemanticVersion CurrentlyInstalledVersion(string executable = null)
        {
            var folder = Path.GetFileName(Path.GetDirectoryName(executable ?? EntryLocation()) ?? "");
            if (folder.StartsWith("app-"))
                return folder.Substring(4).ToSemanticVersion();
            if (Environment.GetEnvironmentVariable(RootVariable) == null)
                return null;
            return NewestAppFolder(_rootDirectory)?.Item1;
        }

        public void CreateShortcutsForExecutable(string exeName, ShortcutLocation locations, bool updateOnly, string programArguments, string icon)
        {
            var appFolder = NewestAppFolder(_rootDirectory)?.Item2 ?? Path.GetDirectoryName(EntryLocation());
            var target = Path.Combine(appFolder, exeName);
            foreach (var shortcut in ShortcutPaths(exeName, locations))
            {
                if (updateOnly && !File.Exists(shortcut))
                    continue;
                Directory.CreateDirectory(Path.GetDirectoryName(shortcut));
                File.WriteAllLines(shortcut, new[]
                {
                    "[InternetShortcut]",
                    "URL=" + new Uri(target).AbsoluteUri + (string.IsNullOrEmpty(programArguments) ? "" : " " + programArguments),
                    "IconIndex=0",
                    "IconFile=" + (icon ?? target),
                });
                Log(LogLevel.Info, "Created shortcut " + shortcut);
            }
        }

        public void RemoveShortcutsForExecutable(string exeName, ShortcutLocation locations)
        {
            foreach (var shortcut in ShortcutPaths(exeName, locations).Where(File.Exists))
            {
                File.Delete(shortcut);
                Log(LogLevel.Info, "Removed shortcut " + shortcut);
            }
        }

        /// <summary>
        /// Starts the newest installed version of the executable once this process exits.
        /// </summary>
        public static Task RestartAppWhenExited(string exeToStart = null, string arguments = null)
        {
            var exeName = exeToStart ?? Path.GetFileName(EntryLocation());
            var root = RootDirectory();
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                var appFolder = NewestAppFolder(root)?.Item2;
                if (appFolder != null)
                    Process.Start(new ProcessStartInfo(Path.Combine(appFolder, exeName), arguments ?? "") { UseShellExecute = false });
            };
            return Task.CompletedTask;
        }

        public void Dispose()
        {
        }

        private string PackagesFolder => Path.Combine(_rootDirectory, "packages");

        private string FeedFolder()
        {
            // A feed that is neither a local path nor a file URL throws here; Squirrel also
            // downloads from HTTP feeds.
            if (Uri.TryCreate(_feed, UriKind.Absolute, out var uri) && !uri.IsFile)
                throw new NotSupportedException("This update manager reads a local folder feed only, not " + _feed);
            return uri != null ? uri.LocalPath : _feed;
        }

        private IEnumerable<string> ShortcutPaths(string exeName, ShortcutLocation locations)
        {
            var standIn = Environment.GetEnvironmentVariable(RootVariable);
            var name = Path.GetFileNameWithoutExtension(exeName) + ".url";
            if (locations.HasFlag(ShortcutLocation.Desktop))
                yield return Path.Combine(standIn != null ? Path.Combine(standIn, "Desktop") : Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), name);
            if (locations.HasFlag(ShortcutLocation.StartMenu))
                yield return Path.Combine(standIn != null ? Path.Combine(standIn, "Start Menu") : Environment.GetFolderPath(Environment.SpecialFolder.Programs), name);
        }

        private static string RootDirectory() =>
            Environment.GetEnvironmentVariable(RootVariable) ?? Path.GetDirectoryName(Path.GetDirectoryName(EntryLocation()));

        private static string EntryLocation() => (Assembly.GetEntryAssembly() ?? typeof(UpdateManager).Assembly).Location;

        private static Tuple<SemanticVersion, string> NewestAppFolder(string root) =>
            Directory.Exists(root)
                ? Directory.GetDirectories(root, "app-*")
                    .Select(d => Tuple.Create(SemanticVersion.TryParse(Path.GetFileName(d).Substring(4), out var v) ? v : null, d))
                    .Where(t => t.Item1 != null)
                    .OrderByDescending(t => t.Item1)
                    .FirstOrDefault()
                : null;

        private static void Log(LogLevel level, string message)
        {
            var logger = Locator.Current.GetService(typeof(Splat.ILogger)) as Splat.ILogger;
            logger?.Write(message, level);
        }
    }
}
