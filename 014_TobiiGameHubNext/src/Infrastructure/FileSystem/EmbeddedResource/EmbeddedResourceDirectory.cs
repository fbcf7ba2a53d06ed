using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Tobii.GameHub.Next.Infrastructure.FileSystem.EmbeddedResource
{
    /// <summary>
    /// Directory implementation for directories in an embedded resource file system.
    /// </summary>
    internal class EmbeddedResourceDirectory : IReadOnlyDirectory, IReadOnlyDirectoryAccessor
    {
        private readonly Assembly _assembly;
        private readonly string[] _resourceNames;
        private readonly string _rootPath;
        private readonly string _fullPath;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public EmbeddedResourceDirectory(Assembly assembly, string[] resourceNames, string rootPath, string fullPath, bool exists)
        {
            Exists = exists;

            _assembly = assembly;
            _resourceNames = resourceNames;
            _rootPath = rootPath;
            _fullPath = fullPath;
        }

        /// <summary>
        /// Paths are dotted resource names, and the root prefix plus its separating dot are cut
        /// off. For example, root "A.B" and full "A.B.Cfg.Sub" give "Cfg.Sub".
        /// </summary>
        public string Path => _fullPath.Substring(_rootPath.Length + 1);

        /// <summary>
        /// The name is the text after the last dot. Directory names therefore must not contain a
        /// dot, or only the part after the dot is returned.
        /// </summary>
        public string Name => _fullPath.Substring(_fullPath.LastIndexOf('.') + 1);

        /// <summary>
        /// Does this directory actually exist?
        /// </summary>
        public bool Exists { get; }

        /// <summary>
        /// Actually get this directory.
        /// </summary>
        public IReadOnlyDirectory GetDirectory()
        {
            if (!Exists) { return null; }

            return this;
        }

        /// <summary>
        /// Finds files matching the provided search pattern in this directory.
        /// </summary>
        /// <param name="pattern">A search filter pattern that supports * and ? wildcards.</param>
        /// <param name="recursive">Whether files in sub directories are included.</param>
        /// <returns>A collection of files.</returns>
        public IEnumerable<IReadOnlyFile> FindFiles(string pattern, bool recursive)
        {
            // Only the wildcards are turned back into regex syntax, so every other character,
            // including '.', is matched literally.
            var escapedPattern = Regex.Escape(pattern)
                .Replace(@"\*", ".*")
                .Replace(@"\?", ".");

            // The pattern is anchored at both ends and matched case-insensitively against the file
            // name with its extension only, never against the directory part.
            var regex = new Regex($"^{escapedPattern}$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return _resourceNames
                .Where(name =>
                {
                    var isMatch = regex.IsMatch(GetFileName(name));
                    // A recursive search takes any resource under this prefix, while a flat search
                    // takes only names with exactly one dot after the prefix.
                    var isWithinThisDirectory = recursive
                        ? name.StartsWith(_fullPath + ".")
                        : IsContainedFilePath(_fullPath, name);

                    return isMatch && isWithinThisDirectory;
                })
                .Select((path) => new EmbeddedResourceFile(_assembly, _rootPath, path, true));
        }

        /// <summary>
        /// Get all files directly contained in this directory.
        /// </summary>
        public IEnumerable<IReadOnlyFile> GetContainedFiles() => _resourceNames
            .Where(name => IsContainedFilePath(_fullPath, name))
            .Select((path) => new EmbeddedResourceFile(_assembly, _rootPath, path, true));

        /// <summary>
        /// Get all directories directly contained in this directory.
        /// </summary>
        public IEnumerable<IReadOnlyDirectory> GetSubDirectories()
        {
            // Every resource deeper than one level yields its first child segment, so Distinct is
            // needed to collapse siblings that share a folder.
            return _resourceNames
                .Select(name => GetSubDirectoryPath(_fullPath, name, _resourceNames))
                .Where(path => path != null)
                .Distinct()
                .Select((path) => new EmbeddedResourceDirectory(_assembly, _resourceNames, _rootPath, path, true));
        }

        /// <summary>
        /// Find an actually existing file directly contained in this directory.
        /// </summary>
        /// <param name="fileName">The file name that identifies the file relative to this directory.</param>
        /// <returns>Returns the file handle, or null if a file with the provided name does not exist.</returns>
        public IReadOnlyFile FindContainedFile(string fileName) => _resourceNames
            .Where(name => IsContainedFilePath(_fullPath, name) && name == _fullPath + "." + fileName)
            .Select((path) => new EmbeddedResourceFile(_assembly, _rootPath, path, true))
            .FirstOrDefault();

        /// <summary>
        /// Find an actually existing directory directly contained in this directory.
        /// </summary>
        /// <param name="directoryName">The directory that identifies the direct child directory.</param>
        /// <returns>Returns the directory handle, or null if the directory does not exist.</returns>
        public IReadOnlyDirectory FindSubDirectory(string directoryName)
        {
            // Matching is on exact ordinal text, so unlike FindFiles the directory name is
            // case-sensitive.
            return _resourceNames
                .Select(name => GetSubDirectoryPath(_fullPath, name, _resourceNames))
                .Where(path => path == _fullPath + "." + directoryName)
                .Distinct()
                .Select((path) => new EmbeddedResourceDirectory(_assembly, _resourceNames, _rootPath, path, true))
                .FirstOrDefault();
        }

        /// <summary>
        /// Accesses a file that is directly contained by this directory,
        /// which can be a non-existing file.
        /// </summary>
        /// <param name="fileName">The file name that identifies the file relative to this directory.</param>
        /// <returns>Returns the file accessor.</returns>
        public IReadOnlyFileAccessor AccessContainedFile(string fileName) => (EmbeddedResourceFile)FindContainedFile(fileName)
            ?? new EmbeddedResourceFile(_assembly, _rootPath, _fullPath + "." + fileName, false);

        /// <summary>
        /// Accesses a directory that is directly contained by this directory,
        /// which can be a non-existing directory.
        /// </summary>
        /// <param name="directoryName">The name that identifies the directory relative to this directory.</param>
        /// <returns>Returns the directory accessor.</returns>
        public IReadOnlyDirectoryAccessor AccessSubDirectory(string directoryName) => (EmbeddedResourceDirectory)FindSubDirectory(directoryName)
            ?? new EmbeddedResourceDirectory(_assembly, _resourceNames, _rootPath, _fullPath + "." + directoryName, false);

        /// <summary>
        /// A resource lies directly in path when exactly one dot follows the prefix, which is the
        /// one between name and extension. For example, "R.Dir.a.txt" is in "R.Dir", but
        /// "R.Dir.Sub.a.txt" is not.
        /// </summary>
        private static bool IsContainedFilePath(string path, string resource)
        {
            if (!resource.StartsWith(path + ".")) { return false; }
            // The search starts just past the dot after the prefix. The check above ensures the
            // resource is longer than the path, so IndexOf stays within range.
            var secondDotIndex = resource.IndexOf(".", path.Length + 1, System.StringComparison.Ordinal);
            var lastDotIndex = resource.LastIndexOf(".", System.StringComparison.Ordinal);
            return resource.StartsWith(path + ".") && secondDotIndex >= 0 && secondDotIndex == lastDotIndex;
        }

        /// <summary>
        /// A file name is taken to be the last two dot-separated segments. For example,
        /// "R.Dir.a.txt" gives "a.txt". The path needs at least one dot, otherwise LastIndexOf is
        /// called with -2 and throws.
        /// </summary>
        internal static string GetFileName(string path)
        {
            var lastDotIndex = path.LastIndexOf('.');
            var secondLastDotIndex = path.LastIndexOf('.', lastDotIndex - 1);
            return path.Substring(secondLastDotIndex + 1);

        }

        /// <summary>
        /// This is the segment between the last two dots. For example, "R.Dir.a.txt" gives "a".
        /// </summary>
        internal static string GetFileNameWithoutExtension(string path)
        {
            var lastDotIndex = path.LastIndexOf('.');
            var secondLastDotIndex = path.LastIndexOf('.', lastDotIndex - 1);
            return path.Substring(secondLastDotIndex + 1, lastDotIndex - secondLastDotIndex - 1);
        }

        /// <summary>
        /// This returns the immediate child directory of path that the resource sits under, or null
        /// when the resource is a direct file or lies outside path. For example, path "R.Dir" and
        /// resource "R.Dir.Sub.a.txt" give "R.Dir.Sub".
        /// </summary>
        private static string GetSubDirectoryPath(string path, string resource, string[] resourceNames)
        {
            if (!resource.StartsWith(path + ".")) { return null; }
            var secondDotIndex = resource.IndexOf(".", path.Length + 1, System.StringComparison.Ordinal);
            var lastDotIndex = resource.LastIndexOf(".", System.StringComparison.Ordinal);
            if (resource.StartsWith(path + ".") && secondDotIndex >= 0 && secondDotIndex < lastDotIndex)
            {
                var subDirectoryPath = resource.Substring(0, secondDotIndex);
                // A prefix that is itself a full resource name is treated as a file, not a folder.
                if (!resourceNames.Contains(subDirectoryPath))
                {
                    // The resource name is in the directory name form
                    return subDirectoryPath;
                }
            }
            return null;
        }

        IReadOnlyFileAccessor IReadOnlyDirectoryAccessor.AccessContainedFile(string fileName) => AccessContainedFile(fileName);
        IReadOnlyDirectoryAccessor IReadOnlyDirectoryAccessor.AccessSubDirectory(string directoryName) => AccessSubDirectory(directoryName);
    }
}
