using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace Tobii.GameHub.Next.Infrastructure.FileSystem.EmbeddedResource
{
    /// <summary>
    /// File implementation for embedded resource files.
    /// </summary>
    internal class EmbeddedResourceFile : IReadOnlyFile, IReadOnlyFileAccessor
    {
        /// <summary>
        /// Files carry no resource list, so their existence is fixed when they are constructed and
        /// never re-checked.
        /// </summary>
        private readonly Assembly _assembly;
        private readonly string _rootPath;
        private readonly string _fullPath;

        public EmbeddedResourceFile(Assembly assembly, string rootPath, string fullPath, bool exists)
        {
            Exists = exists;

            _assembly = assembly;
            _rootPath = rootPath;
            _fullPath = fullPath;
        }

        /// <summary>
        /// The root prefix and its dot are removed, so Path is relative to the root, unlike the
        /// full manifest name that is used for reading.
        /// </summary>
        public string Path => _fullPath.Substring(_rootPath.Length + 1);

        public string Name => EmbeddedResourceDirectory.GetFileName(Path);

        public string NameWithoutExtension => EmbeddedResourceDirectory.GetFileNameWithoutExtension(Path);

        /// <summary>
        /// Does this file actually exist?
        /// </summary>
        public bool Exists { get; }

        /// <summary>
        /// Actually get this file.
        /// </summary>
        public IReadOnlyFile GetFile()
        {
            if (!Exists) { return null; }

            return this;
        }

        /// <summary>
        /// Read all bytes in the file.
        /// </summary>
        public async Task<byte[]> ReadAllBytesAsync()
        {
            // Reading assumes the resource exists. For a missing one, CreateReadStream gives no
            // usable stream and the read fails.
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
        public Stream CreateReadStream() => _assembly.GetManifestResourceStream(_fullPath);
    }
}
