/*
 * Writes a file's whole contents as bytes or as text, or deletes it; includePreamble defaults to
 * false.
 */
using System.Text;
using System.Threading.Tasks;

namespace Tobii.GameHub.Next.Infrastructure.FileSystem
{
    public interface IWritableFile : IFileInfo
    {
        Task WriteAllBytesAsync(byte[] bytes);
        Task WriteAllTextAsync(string text, Encoding encoding, bool includePreamble = false);
        void Delete();
    }
}
