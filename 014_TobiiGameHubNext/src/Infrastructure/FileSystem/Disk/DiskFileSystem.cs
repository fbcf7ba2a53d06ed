using System.IO;

namespace Tobii.GameHub.Next.Infrastructure.FileSystem.Disk
{
    /// <summary>
    /// File system implementation for the real disk file system.
    /// </summary>
    public class DiskFileSystem : IFileSystem, IReadOnlyFileSystem
    {
        /// <summary>
        /// Check if a file exists.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        /// <returns>Returns true if the file exists, false if not.</returns>
        public bool FileExists(string filePath) => File.Exists(filePath);

        /// <summary>
        /// Check if a directory exists.
        /// </summary>
        /// <param name="directoryPath">The path of the directory.</param>
        /// <returns>Returns true if a directory is found at the specified path, or false if not.</returns>
        public bool DirectoryExists(string directoryPath) => Directory.Exists(directoryPath);

        /// <summary>
        /// Find an actually existing file at the provided path.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        /// <returns>Returns the file handle, or null if it does not exist.</returns>
        public IFile FindFile(string filePath) => File.Exists(filePath) ? new DiskFile(filePath) : null;

        /// <summary>
        /// Find an actually existing directory at the provided path.
        /// </summary>
        /// <param name="directoryPath">The path of the directory.</param>
        /// <returns>Returns the directory handle, or null if it does not exist.</returns>
        public IDirectory FindDirectory(string directoryPath) => Directory.Exists(directoryPath) ? new DiskDirectory(directoryPath) : null;

        /// <summary>
        /// Accesses a file that can exist at the provided path in the
        /// file system, which can be a non-existing file.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        /// <returns>Returns the file accessor.</returns>
        public IFileAccessor AccessFile(string filePath) => new DiskFile(filePath);

        /// <summary>
        /// Accesses a directory that can exist at the provided path in the
        /// file system, which can be a non-existing directory.
        /// </summary>
        /// <param name="directoryPath">The path of the directory.</param>
        /// <returns>Returns the directory accessor.</returns>
        public IDirectoryAccessor AccessDirectory(string directoryPath) => new DiskDirectory(directoryPath);

        /// <summary>
        /// These explicit members let the same instance serve as the read-only file system,
        /// widening the return types to the read-only interfaces.
        /// </summary>
        IReadOnlyFile IReadOnlyFileSystem.FindFile(string filePath) => FindFile(filePath);
        IReadOnlyDirectory IReadOnlyFileSystem.FindDirectory(string directoryPath) => FindDirectory(directoryPath);
        IReadOnlyFileAccessor IReadOnlyFileSystem.AccessFile(string filePath) => AccessFile(filePath);
        IReadOnlyDirectoryAccessor IReadOnlyFileSystem.AccessDirectory(string directoryPath) => AccessDirectory(directoryPath);
    }
}
