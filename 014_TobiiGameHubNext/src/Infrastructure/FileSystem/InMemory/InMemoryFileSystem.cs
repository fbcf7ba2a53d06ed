/*
 * Keeps a fake file system entirely in memory: sets of normalised file and directory paths record
 * what exists, and three dictionaries keyed by the same paths hold byte, text or stream content.
 * Builder methods such as AddTextFile seed it and return the instance for chaining. The
 * IFileSystem members hand out lightweight InMemoryFile and InMemoryDirectory handles that hold a
 * reference to the owning instance and read or change its collections directly. Paths from callers
 * pass through FixFilePath or FixDirectoryPath before storage or lookup, so directory paths end in
 * a separator and prefix checks line up. A file path implies its parent directories without
 * registering them.
 */
namespace Tobii.GameHub.Next.Infrastructure.FileSystem.InMemory
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;

    /// <summary>
    /// A file system implemented in memory.
    /// </summary>
    /// <seealso cref="IFileSystem" />
    public class InMemoryFileSystem : IFileSystem
    {
        /// <summary>
        /// Decides whether a file exists; a path can be here with no entry in any content
        /// dictionary, in which case it reads as an empty stream.
        /// </summary>
        private readonly HashSet<string> _files;
        /// <summary>
        /// Holds only explicitly added directories, each stored with a trailing separator.
        /// </summary>
        private readonly HashSet<string> _directories;
        /// <summary>
        /// The three content maps are keyed by the same normalised path as _files, and one path may
        /// appear in more than one of them.
        /// </summary>
        private readonly Dictionary<string, byte[]> _binaryFileContents;
        private readonly Dictionary<string, string> _textFileContents;
        private readonly Dictionary<string, Stream> _streamFileContents;

        /// <summary>
        /// Initializes a new instance of the <see cref="InMemoryFileSystem" /> class.
        /// </summary>
        public InMemoryFileSystem()
        {
            _files = new HashSet<string>();
            _directories = new HashSet<string>();
            _binaryFileContents = new Dictionary<string, byte[]>();
            _textFileContents = new Dictionary<string, string>();
            _streamFileContents = new Dictionary<string, Stream>();
        }

        /// <summary>
        /// Adds a new file of unspecified type without any content.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>The file system instance to continue adding stuff to.</returns>
        public InMemoryFileSystem AddFile(string filePath)
        {
            // HashSet.Add ignores a path already present, so adding the same empty file twice is
            // harmless.
            _files.Add(FixFilePath(filePath));
            return this;
        }

        /// <summary>
        /// Adds a new binary file with content.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="binaryContent">The binary content in the file.</param>
        /// <returns>The file system instance to continue adding stuff to.</returns>
        public InMemoryFileSystem AddBinaryFile(string filePath, byte[] binaryContent)
        {
            var p = FixFilePath(filePath);
            _files.Add(p);
            // Dictionary.Add throws ArgumentException if this path already has binary content, so
            // seeding the same file twice fails here.
            _binaryFileContents.Add(p, binaryContent);
            return this;
        }

        /// <summary>
        /// Adds a new text file without any content.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="textContent">The text content in the file.</param>
        /// <returns>The file system instance to continue adding stuff to.</returns>
        public InMemoryFileSystem AddTextFile(string filePath, string textContent)
        {
            var p = FixFilePath(filePath);
            _files.Add(p);
            // Same as for binary files: a second AddTextFile for one path throws rather than
            // overwriting.
            _textFileContents.Add(p, textContent);
            return this;
        }

        /// <summary>
        /// Adds a new stream file without any content.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="stream">The stream containing the file content.</param>
        /// <returns>The file system instance to continue adding stuff to.</returns>
        public InMemoryFileSystem AddStreamFile(string filePath, Stream stream)
        {
            var p = FixFilePath(filePath);
            _files.Add(p);
            _streamFileContents.Add(p, stream);
            return this;
        }

        /// <summary>
        /// Adds the new directory.
        /// </summary>
        /// <param name="directoryPath">The directory path.</param>
        /// <returns>The file system instance to continue adding stuff to.</returns>
        public InMemoryFileSystem AddDirectory(string directoryPath)
        {
            // Normalised with a trailing separator so later StartsWith checks match whole path
            // segments, e.g. "C:\a\" does not prefix "C:\ab\x".
            _directories.Add(FixDirectoryPath(directoryPath));
            return this;
        }

        /// <summary>
        /// Gets a text file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>The text content.</returns>
        public string GetTextFileContents(string filePath)
        {
            var p = FixFilePath(filePath);
            // Returns null both for a missing file and for one that has only binary, stream or no
            // content.
            return _textFileContents.TryGetValue(p, out var contents) ? contents : null;
        }

        /// <inheritdoc />
        public bool FileExists(string filePath)
        {
            filePath = FixFilePath(filePath);
            return _files.Contains(filePath);
        }

        /// <inheritdoc />
        public bool DirectoryExists(string directoryPath)
        {
            directoryPath = FixDirectoryPath(directoryPath);
            // A directory counts as existing if it was added, if some added directory lies below
            // it, or if any file path starts with it; e.g. after AddFile("C:/x/y.txt"),
            // DirectoryExists("C:\x") is true through the file test.
            return _directories.Any(dir => dir == directoryPath || dir.StartsWith(directoryPath))
                   || _files.Any(file => file.StartsWith(directoryPath));
        }

        /// <inheritdoc />
        public IFile FindFile(string filePath)
        {
            filePath = FixFilePath(filePath);

            // FileExists normalises again, which is harmless because the separator replacement is
            // idempotent.
            if (!FileExists(filePath))
            {
                return null;
            }

            return new InMemoryFile(this, filePath);
        }

        /// <inheritdoc />
        public IDirectory FindDirectory(string directoryPath)
        {
            directoryPath = FixDirectoryPath(directoryPath);
            if (!DirectoryExists(directoryPath))
            {
                return null;
            }

            return new InMemoryDirectory(this, directoryPath);
        }

        /// <inheritdoc />
        public IFileAccessor AccessFile(string filePath)
        {
            // Unlike FindFile, no existence check: the returned handle may point at a missing
            // file, and writing through it creates that file.
            return new InMemoryFile(this, FixFilePath(filePath));
        }

        /// <inheritdoc />
        public IDirectoryAccessor AccessDirectory(string directoryPath)
        {
            // Returns a handle even when nothing exists at the path; EnsureExists on it can
            // register the directory.
            return new InMemoryDirectory(this, FixDirectoryPath(directoryPath));
        }

        /// <inheritdoc />
        IReadOnlyFile IReadOnlyFileSystem.FindFile(string filePath) => FindFile(filePath);

        /// <inheritdoc />
        IReadOnlyDirectory IReadOnlyFileSystem.FindDirectory(string directoryPath) =>
            FindDirectory(directoryPath);

        /// <inheritdoc />
        IReadOnlyFileAccessor IReadOnlyFileSystem.AccessFile(string filePath) => AccessFile(filePath);

        /// <inheritdoc />
        IReadOnlyDirectoryAccessor IReadOnlyFileSystem.AccessDirectory(string directoryPath) =>
            AccessDirectory(directoryPath);

        /// <summary>
        /// Files keep their path as given apart from separators, with no trailing separator added.
        /// </summary>
        private static string FixFilePath(string filePath) =>
             // Ensure consistency on OS directory path separator
                         filePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

        private static string FixDirectoryPath(string directoryPath)
        {
            // Ensure consistency on OS directory path separator
            directoryPath = directoryPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

            // Ensure that directory path ends with separator
            if (!directoryPath.EndsWith($"{Path.DirectorySeparatorChar}"))
            {
                directoryPath = directoryPath + Path.DirectorySeparatorChar;
            }

            return directoryPath;
        }

        private class InMemoryFile : IFile
        {
            /// <summary>
            /// The handle holds no state of its own beyond the path, so Exists and content always
            /// reflect the owner's current collections.
            /// </summary>
            private readonly InMemoryFileSystem _inMemoryFileSystem;

            public InMemoryFile(InMemoryFileSystem inMemoryFileSystem, string path)
            {
                _inMemoryFileSystem = inMemoryFileSystem;
                Path = path;
            }

            /// <inheritdoc />
            public string Path { get; }

            /// <inheritdoc />
            public string Name => System.IO.Path.GetFileName(Path);

            /// <inheritdoc />
            public string NameWithoutExtension => System.IO.Path.GetFileNameWithoutExtension(Path);

            /// <inheritdoc />
            public bool Exists => _inMemoryFileSystem.FileExists(Path);

            /// <inheritdoc />
            public IFile GetFile() => _inMemoryFileSystem.FindFile(Path);

            /// <inheritdoc />
            public Task<byte[]> ReadAllBytesAsync()
                => Task.FromResult(_inMemoryFileSystem._binaryFileContents[Path]);

            /// <inheritdoc />
            public Task<string> ReadAllTextAsync(Encoding encoding)
                => Task.FromResult(_inMemoryFileSystem._textFileContents[Path]);

            /// <inheritdoc/>
            public Stream CreateReadStream()
            {
                // Copy the byte stream since we'll store them for when they are asked for again (otherwise the
                // cache will be broken). A file written with bytes or text is read from those, and
                // one added without content reads as empty.
                var copy = new MemoryStream();
                // Content sources are tried in order stream, bytes, text, so a stream added for a
                // path wins over later WriteAllBytesAsync or WriteAllTextAsync calls on it.
                if (_inMemoryFileSystem._streamFileContents.TryGetValue(Path, out var stream))
                {
                    // Rewinding before copying lets the stored stream be read again on each call;
                    // setting Position requires a seekable stream.
                    stream.Position = 0;
                    stream.CopyTo(copy);
                }
                else if (_inMemoryFileSystem._binaryFileContents.TryGetValue(Path, out var bytes))
                    copy.Write(bytes, 0, bytes.Length);
                else if (_inMemoryFileSystem._textFileContents.TryGetValue(Path, out var text))
                {
                    // Text content is always encoded as UTF-8 here, whatever encoding it was
                    // written with.
                    var textBytes = Encoding.UTF8.GetBytes(text);
                    copy.Write(textBytes, 0, textBytes.Length);
                }
                else if (!Exists)
                    throw new FileNotFoundException(null, Path);
                // Rewound so the caller reads from the start of the copy.
                copy.Position = 0;
                return copy;
            }

            /// <inheritdoc />
            public Task WriteAllBytesAsync(byte[] bytes)
            {
                // Registers the path so FileExists and directory listings see a file created by
                // writing.
                if (!Exists)
                {
                    _inMemoryFileSystem.AddFile(Path);
                }

                // The indexer overwrites existing bytes instead of throwing as AddBinaryFile
                // would.
                _inMemoryFileSystem._binaryFileContents[Path] = bytes;
                return Task.CompletedTask;
            }

            /// <inheritdoc />
            public Task WriteAllTextAsync(string text, Encoding encoding, bool includePreamble = false)
            {
                if (!Exists)
                {
                    _inMemoryFileSystem.AddFile(Path);
                }

                // The string itself is stored, so the encoding and includePreamble arguments have
                // no effect on what is later read back.
                _inMemoryFileSystem._textFileContents[Path] = text;
                return Task.CompletedTask;
            }

            /// <inheritdoc />
            public void Delete()
            {
                if (_inMemoryFileSystem.FileExists(Path))
                {
                    // Only the path set is updated; the content dictionaries keep whatever entries
                    // this path had.
                    _inMemoryFileSystem._files.Remove(Path);
                }
            }

            /// <inheritdoc />
            IReadOnlyFile IReadOnlyFileAccessor.GetFile() => GetFile();
        }

        private class InMemoryDirectory : IDirectory
        {
            private readonly InMemoryFileSystem _inMemoryFileSystem;
            /// <summary>
            /// Matches paths that sit directly in this directory: the internal path followed by one
            /// or more characters that are not a backslash.
            /// </summary>
            private readonly Regex _childFilePattern;
            private readonly Regex _childDirectoryPattern;
            /// <summary>
            /// Always ends with a separator, as produced by FixDirectoryPath in every caller.
            /// </summary>
            private readonly string _internalPath;

            public InMemoryDirectory(InMemoryFileSystem inMemoryFileSystem, string path)
            {
                _inMemoryFileSystem = inMemoryFileSystem;
                _internalPath = path;

                // For "C:\a\", "C:\a\f.txt" matches while "C:\a\b\f.txt" does not, since the
                // remainder contains a backslash.
                _childFilePattern = new Regex("^" + Regex.Escape(path) + "([^\\\\])+$");
                // Captures the first path segment below this directory; for "C:\a\" and
                // "C:\a\b\c.txt", group 1 is "b". The directory's own path does not match because
                // a further backslash is required.
                _childDirectoryPattern = new Regex("^" + Regex.Escape(path) + "([^\\\\]*)\\\\.*$");
            }

            /// <inheritdoc/>
            public string Path { get => _internalPath.TrimEnd('\\'); }

            /// <inheritdoc />
            public string Name => System.IO.Path.GetFileName(Path);

            /// <inheritdoc />
            public bool Exists => _inMemoryFileSystem.DirectoryExists(_internalPath);

            /// <inheritdoc />
            public IDirectory GetDirectory() => _inMemoryFileSystem.FindDirectory(_internalPath);

            /// <inheritdoc />
            public void EnsureExists()
            {
                // A directory implied only by files or subdirectories already passes this test, so
                // it is not added to the set.
                if (!_inMemoryFileSystem.DirectoryExists(_internalPath))
                {
                    _inMemoryFileSystem._directories.Add(_internalPath);
                }
            }

            /// <inheritdoc />
            public void Delete()
            {
                if (_inMemoryFileSystem.DirectoryExists(_internalPath))
                {
                    // Removes only this exact entry; files or added subdirectories beneath it
                    // stay, and they can still make DirectoryExists return true.
                    _inMemoryFileSystem._directories.Remove(_internalPath);
                }
            }

            /// <inheritdoc />
            public IEnumerable<IFile> FindFiles(string pattern, bool recursive)
            {
                // Turns a glob into a regex: escaping protects other characters, then "\*" becomes
                // ".*" and "\?" becomes ".", so "*.txt" yields "^.*\.txt$".
                var escapedPattern = Regex.Escape(pattern)
                                          .Replace(@"\*", ".*")
                                          .Replace(@"\?", ".");
                // The glob is matched case-insensitively and against the file name only, never the
                // folder part.
                var r = new Regex(
                    "^" + escapedPattern + "$",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                // Recursive search accepts any file under this directory by prefix; non-recursive
                // search keeps to direct children through _childFilePattern.
                return _inMemoryFileSystem._files
                                          .Where(
                                              file => r.IsMatch(System.IO.Path.GetFileName(file))
                                                      && (recursive
                                                              ? file.StartsWith(_internalPath)
                                                              : _childFilePattern.IsMatch(file)))
                                          .Select(file => new InMemoryFile(_inMemoryFileSystem, file));
            }

            /// <inheritdoc />
            public IEnumerable<IFile> GetContainedFiles() => _inMemoryFileSystem._files
                                                                                .Where(
                                                                                    file =>
                                                                                        _childFilePattern.IsMatch(file))
                                                                                .Select(
                                                                                    file => new InMemoryFile(
                                                                                        _inMemoryFileSystem,
                                                                                        file));

            /// <inheritdoc />
            public IEnumerable<IDirectory> GetSubDirectories() =>
                _inMemoryFileSystem._directories.Concat(_inMemoryFileSystem._files)
                                                .Select(
                                                    dir =>
                                                    {
                                                        // File paths are scanned as well as directories so
                                                        // that folders implied only by files are listed too.
                                                        var match = _childDirectoryPattern.Match(dir);
                                                        // Non-matching paths map to null and are filtered
                                                        // out next; Distinct then collapses a folder reached
                                                        // through several files into one entry.
                                                        return match?.Success == true ? match.Groups[1].Value : null;
                                                    })
                                                .Where(dirName => dirName != null)
                                                .Distinct()
                                                .Select(
                                                    dirName => new InMemoryDirectory(
                                                        _inMemoryFileSystem,
                                                        FixDirectoryPath(_internalPath + dirName)));

            /// <inheritdoc />
            public IFile FindContainedFile(string fileName)
            {
                // Built by plain concatenation, which works because _internalPath already ends
                // with a separator.
                var p = FixFilePath(_internalPath + fileName);
                if (!_inMemoryFileSystem.FileExists(p))
                {
                    return null;
                }

                return new InMemoryFile(_inMemoryFileSystem, p);
            }

            /// <inheritdoc />
            public IDirectory FindSubDirectory(string directoryName)
            {
                // Normalising adds the trailing separator so the lookup uses the same form as
                // stored directories.
                var p = FixDirectoryPath(_internalPath + directoryName);
                if (!_inMemoryFileSystem.DirectoryExists(p))
                {
                    return null;
                }

                return new InMemoryDirectory(_inMemoryFileSystem, p);
            }

            /// <inheritdoc />
            public IFileAccessor AccessContainedFile(string fileName)
            {
                // Like AccessFile, this returns a handle whether or not the file exists.
                return new InMemoryFile(_inMemoryFileSystem, FixFilePath(_internalPath + fileName));
            }

            /// <inheritdoc />
            public IDirectoryAccessor AccessSubDirectory(string directoryName)
            {
                return new InMemoryDirectory(_inMemoryFileSystem, FixDirectoryPath(_internalPath + directoryName));
            }

            /// <inheritdoc />
            IReadOnlyDirectory IReadOnlyDirectoryAccessor.GetDirectory() => GetDirectory();

            /// <inheritdoc />
            IEnumerable<IReadOnlyFile> IReadOnlyDirectory.FindFiles(string pattern, bool recursive) =>
                FindFiles(pattern, recursive);

            /// <inheritdoc />
            IEnumerable<IReadOnlyFile> IReadOnlyDirectory.GetContainedFiles() => GetContainedFiles();

            /// <inheritdoc />
            IEnumerable<IReadOnlyDirectory> IReadOnlyDirectory.GetSubDirectories() => GetSubDirectories();

            /// <inheritdoc />
            IReadOnlyFile IReadOnlyDirectory.FindContainedFile(string fileName) => FindContainedFile(fileName);

            /// <inheritdoc />
            IReadOnlyDirectory IReadOnlyDirectory.FindSubDirectory(string directoryName) =>
                FindSubDirectory(directoryName);

            /// <inheritdoc />
            IReadOnlyFileAccessor IReadOnlyDirectoryAccessor.AccessContainedFile(string fileName) =>
                AccessContainedFile(fileName);

            /// <inheritdoc />
            IReadOnlyDirectoryAccessor IReadOnlyDirectoryAccessor.AccessSubDirectory(string directoryName) =>
                AccessSubDirectory(directoryName);

            /// <inheritdoc />
            IReadOnlyFileAccessor IReadOnlyDirectory.AccessContainedFile(string fileName) =>
                AccessContainedFile(fileName);

            /// <inheritdoc />
            IReadOnlyDirectoryAccessor IReadOnlyDirectory.AccessSubDirectory(string directoryName) =>
                AccessSubDirectory(directoryName);
        }
    }
}
