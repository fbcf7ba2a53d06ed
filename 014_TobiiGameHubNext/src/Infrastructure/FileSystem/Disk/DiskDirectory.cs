using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Tobii.GameHub.Next.Infrastructure.FileSystem.Disk
{
    /// <summary>
    /// Directory operations for the real disk file system.
    /// </summary>
    internal class DiskDirectory : IDirectory
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="path">The path of the physical disk directory.</param>
        public DiskDirectory(string path)
        {
            Path = path;
        }

        /// <summary>
        /// The path to the directory.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// The name of the directory (includes any file extension).
        /// </summary>
        public string Name => System.IO.Path.GetFileName(Path);

        /// <summary>
        /// Does this directory actually exist?
        /// </summary>
        public bool Exists => Directory.Exists(Path);

        /// <summary>
        /// Creates the directory unless it already exists.
        /// </summary>
        public void EnsureExists()
        {
            // CreateDirectory also creates any missing parents. The Exists check is only a
            // shortcut, because CreateDirectory already tolerates an existing folder.
            if (!Exists) { Directory.CreateDirectory(Path); }
        }

        /// <summary>
        /// Deletes the directory and its content if it exists.
        /// </summary>
        public void Delete()
        {
            // Deletion is recursive and removes all content. A directory that is absent is
            // silently skipped.
            if (Exists) { Directory.Delete(Path, recursive: true); }
        }

        /// <summary>
        /// Actually get this directory.
        /// </summary>
        public IDirectory GetDirectory()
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
        public IEnumerable<IFile> FindFiles(string pattern, bool recursive)
        {
            // A missing directory gives an empty result instead of the exception
            // Directory.GetFiles would throw.
            if (!Exists) { return Enumerable.Empty<IFile>(); }

            // GetFiles runs eagerly here, unlike the lazy EnumerateFiles in GetContainedFiles, so
            // the listing is taken at call time.
            var files = Directory
                .GetFiles(Path, pattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                .Select((f) => new DiskFile(f));

            return files;
        }

        /// <summary>
        /// Get all files directly contained in this directory.
        /// </summary>
        public IEnumerable<IFile> GetContainedFiles()
        {
            if (!Exists) { return Enumerable.Empty<IFile>(); }

            // Enumeration is lazy, so errors from a directory removed after the Exists check
            // appear only when the result is iterated.
            var files = Directory
                .EnumerateFiles(Path)
                .Select((f) => new DiskFile(f));

            return files;
        }

        /// <summary>
        /// Get all directories directly contained in this directory.
        /// </summary>
        public IEnumerable<IDirectory> GetSubDirectories()
        {
            if (!Exists) { return Enumerable.Empty<IDirectory>(); }

            var directories = Directory
                .EnumerateDirectories(Path)
                .Select((d) => new DiskDirectory(d));

            return directories;
        }

        /// <summary>
        /// Find an actually existing file directly contained in this directory.
        /// </summary>
        /// <param name="fileName">The file name that identifies the file relative to this directory.</param>
        /// <returns>Returns the file handle, or null if a file with the provided name does not exist.</returns>
        public IFile FindContainedFile(string fileName)
        {
            // Path.Combine returns fileName unchanged if it is rooted, so an absolute name escapes
            // this directory.
            var path = System.IO.Path.Combine(Path, fileName);
            return File.Exists(path) ? new DiskFile(path) : null;
        }

        /// <summary>
        /// Find an actually existing directory directly contained in this directory.
        /// </summary>
        /// <param name="directoryName">The directory that identifies the direct child directory.</param>
        /// <returns>Returns the directory handle, or null if the directory does not exist.</returns>
        public IDirectory FindSubDirectory(string directoryName)
        {
            var path = System.IO.Path.Combine(Path, directoryName);
            return Directory.Exists(path) ? new DiskDirectory(path) : null;
        }

        /// <summary>
        /// Accesses a file that is directly contained by this directory,
        /// which can be a non-existing file.
        /// </summary>
        /// <param name="fileName">The file name that identifies the file relative to this directory.</param>
        /// <returns>Returns the file accessor.</returns>
        public IFileAccessor AccessContainedFile(string fileName) => new DiskFile(System.IO.Path.Combine(Path, fileName));

        /// <summary>
        /// Accesses a directory that is directly contained by this directory,
        /// which can be a non-existing directory.
        /// </summary>
        /// <param name="directoryName">The name that identifies the directory relative to this directory.</param>
        /// <returns>Returns the directory accessor.</returns>
        public IDirectoryAccessor AccessSubDirectory(string directoryName) => new DiskDirectory(System.IO.Path.Combine(Path, directoryName));

        IEnumerable<IReadOnlyFile> IReadOnlyDirectory.FindFiles(string pattern, bool recursive) => FindFiles(pattern, recursive);
        IEnumerable<IReadOnlyFile> IReadOnlyDirectory.GetContainedFiles() => GetContainedFiles();
        IEnumerable<IReadOnlyDirectory> IReadOnlyDirectory.GetSubDirectories() => GetSubDirectories();
        IReadOnlyFile IReadOnlyDirectory.FindContainedFile(string fileName) => FindContainedFile(fileName);
        IReadOnlyDirectory IReadOnlyDirectory.FindSubDirectory(string directoryName) => FindSubDirectory(directoryName);
        IReadOnlyFileAccessor IReadOnlyDirectory.AccessContainedFile(string fileName) => AccessContainedFile(fileName);
        IReadOnlyDirectoryAccessor IReadOnlyDirectory.AccessSubDirectory(string directoryName) => AccessSubDirectory(directoryName);
        IReadOnlyDirectory IReadOnlyDirectoryAccessor.GetDirectory() => GetDirectory();
        IReadOnlyFileAccessor IReadOnlyDirectoryAccessor.AccessContainedFile(string fileName) => AccessContainedFile(fileName);
        IReadOnlyDirectoryAccessor IReadOnlyDirectoryAccessor.AccessSubDirectory(string directoryName) => AccessSubDirectory(directoryName);
    }
}
