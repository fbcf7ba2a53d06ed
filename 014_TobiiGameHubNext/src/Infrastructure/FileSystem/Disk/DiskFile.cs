using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Tobii.GameHub.Next.Infrastructure.FileSystem.Disk
{
    /// <summary>
    /// File operations for the real disk file system.
    /// </summary>
    internal class DiskFile : IFile
    {
        private const int BufferSize = 4096;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="path">The path of the physical disk file.</param>
        public DiskFile(string path)
        {
            Path = path;
        }

        /// <summary>
        /// The path to the file.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Does this file actually exist?
        /// </summary>
        public bool Exists => File.Exists(Path);

        /// <summary>
        /// The name of the file (includes the file extension).
        /// </summary>
        public string Name => System.IO.Path.GetFileName(Path);

        /// <summary>
        /// The name of the file (excludes the file extension).
        /// </summary>
        public string NameWithoutExtension => System.IO.Path.GetFileNameWithoutExtension(Path);

        /// <summary>
        /// Actually get this file.
        /// </summary>
        public IFile GetFile()
        {
            if (!Exists) { return null; }

            return this;
        }

        /// <summary>
        /// Read all bytes in the file.
        /// </summary>
        public async Task<byte[]> ReadAllBytesAsync()
        {
            using (var stream = CreateReadStream()) { return await stream.ReadAllBytesAsync(); }
        }

        /// <summary>
        /// Read all text in the file, using the specified encoding.
        /// </summary>
        public async Task<string> ReadAllTextAsync(Encoding encoding)
        {
            using (var stream = CreateReadStream()) { return await stream.ReadAllTextAsync(encoding); }
        }

        /// <summary>
        /// Create a stream that is used to read the content of the file.
        /// </summary>
        public Stream CreateReadStream()
        {
            // The stream is opened for asynchronous I/O and other readers are allowed, but a
            // missing file throws FileNotFoundException.
            return new FileStream(Path, System.IO.FileMode.Open, FileAccess.Read, FileShare.Read, BufferSize, true);
        }

        /// <summary>
        /// Write all bytes in the file.
        /// </summary>
        public async Task WriteAllBytesAsync(byte[] bytes)
        {
            // The parent folders are created first so the write cannot fail on a missing
            // directory. GetDirectoryName returns null for a root path, which makes
            // CreateDirectory throw.
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
            // Truncate keeps the existing file and clears its content, while CreateNew throws if
            // another writer creates the file between the check and the open.
            var mode = Exists ? System.IO.FileMode.Truncate : System.IO.FileMode.CreateNew;
            // FileShare.None locks out every other reader and writer for the whole time the write
            // runs.
            using (var stream = new FileStream(Path, mode, FileAccess.Write, FileShare.None, BufferSize, true))
            {
                await stream.WriteAllBytesAsync(bytes);
            }
        }

        /// <summary>
        /// Write all text in the file, using the specified encoding.
        /// </summary>
        public async Task WriteAllTextAsync(string text, Encoding encoding, bool includePreamble = false)
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
            var mode = Exists ? System.IO.FileMode.Truncate : System.IO.FileMode.CreateNew;
            using (var stream = new FileStream(Path, mode, FileAccess.Write, FileShare.None, BufferSize, true))
            {
                await stream.WriteAllTextAsync(text, encoding, includePreamble);
            }
        }

        /// <summary>
        /// Deletes the file if it exists.
        /// </summary>
        public void Delete()
        {
            // A missing file is ignored rather than treated as an error.
            if (File.Exists(Path)) { File.Delete(Path); }
        }

        IReadOnlyFile IReadOnlyFileAccessor.GetFile() => GetFile();
    }
}
