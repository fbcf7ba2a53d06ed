/*
 * Writable file handle combining info and write operations; GetFile returns the full IFile.
 */
namespace Tobii.GameHub.Next.Infrastructure.FileSystem
{
    public interface IFileAccessor : IReadOnlyFileAccessor, IFileInfo, IWritableFile
    {
        IFile GetFile();
    }
}
