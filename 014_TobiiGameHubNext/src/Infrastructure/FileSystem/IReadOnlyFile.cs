/*
 * Reads a file's whole contents as bytes or as text in a given encoding, or opens a read stream.
 */
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Tobii.GameHub.Next.Infrastructure.FileSystem
{
    public interface IReadOnlyFile : IFileInfo
    {
        Task<byte[]> ReadAllBytesAsync();
        Task<string> ReadAllTextAsync(Encoding encoding);
        Stream CreateReadStream();
    }
}
