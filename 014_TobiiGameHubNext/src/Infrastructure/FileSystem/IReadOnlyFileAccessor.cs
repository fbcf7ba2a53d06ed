/*
 * Read-only file handle with info; GetFile returns the readable file.
 */
namespace Tobii.GameHub.Next.Infrastructure.FileSystem
{
    public interface IReadOnlyFileAccessor : IFileInfo
    {
        IReadOnlyFile GetFile();
    }
}
