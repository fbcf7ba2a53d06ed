using System.Linq;
using System.Reflection;

namespace Tobii.GameHub.Next.Infrastructure.FileSystem.EmbeddedResource
{
    /// <summary>
    /// File system implementation for embedded resource files.
    /// </summary>
    public class EmbeddedResourceFileSystem : IReadOnlyFileSystem
    {
        private readonly Assembly _assembly;
        private readonly string _rootPath;
        private readonly string[] _resourceNames;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public EmbeddedResourceFileSystem(Assembly assembly, string rootPath)
        {
            _assembly = assembly;
            _rootPath = rootPath;
            // The names are captured once and sorted ordinally, so the first-match lookups see a
            // stable order and resources are never re-queried.
            _resourceNames = _assembly.GetManifestResourceNames().OrderBy(n => n).ToArray();
        }

        /// <summary>
        /// Check if a file exists.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        /// <returns>Returns true if the file exists, false if not.</returns>
        public bool FileExists(string filePath) => _resourceNames.Any((name) => name == _rootPath + "." + filePath);

        /// <summary>
        /// Check if a directory exists.
        /// </summary>
        /// <param name="directoryPath">The path of the directory.</param>
        /// <returns>Returns true if a directory is found at the specified path, or false if not.</returns>
        public bool DirectoryExists(string directoryPath) => _resourceNames.Any((resourceName) =>
            resourceName.StartsWith(_rootPath + "." + directoryPath + ".")
            && resourceName.IndexOf(".", (_rootPath + "." + directoryPath + ".").Length, System.StringComparison.Ordinal) >= 0);

        /// <summary>
        /// Find an actually existing file at the provided path.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        /// <returns>Returns the file handle, or null if it does not exist.</returns>
        public IReadOnlyFile FindFile(string filePath) => FileExists(filePath) ? new EmbeddedResourceFile(_assembly, _rootPath, _rootPath + "." + filePath, true) : null;

        /// <summary>
        /// Find an actually existing directory at the provided path.
        /// </summary>
        /// <param name="directoryPath">The path of the directory.</param>
        /// <returns>Returns the directory handle, or null if it does not exist.</returns>
        public IReadOnlyDirectory FindDirectory(string directoryPath) => DirectoryExists(directoryPath)
            ? new EmbeddedResourceDirectory(_assembly, _resourceNames, _rootPath, _rootPath + "." + directoryPath, true)
            : null;

        /// <summary>
        /// Accesses a file that can exist at the provided path in the
        /// file system, which can be a non-existing file.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        /// <returns>Returns the file accessor.</returns>
        public IReadOnlyFileAccessor AccessFile(string filePath) => (EmbeddedResourceFile)FindFile(filePath)
            ?? new EmbeddedResourceFile(_assembly, _rootPath, _rootPath + "." + filePath, false);

        /// <summary>
        /// Accesses a directory that can exist at the provided path in the
        /// file system, which can be a non-existing directory.
        /// </summary>
        /// <param name="directoryPath">The path of the directory.</param>
        /// <returns>Returns the directory accessor.</returns>
        public IReadOnlyDirectoryAccessor AccessDirectory(string directoryPath) => (EmbeddedResourceDirectory)FindDirectory(directoryPath)
            ?? new EmbeddedResourceDirectory(_assembly, _resourceNames, _rootPath, _rootPath + "." + directoryPath, false);
    }
}
