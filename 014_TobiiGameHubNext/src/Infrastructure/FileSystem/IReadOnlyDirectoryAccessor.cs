/*
 * Read-only directory handle with info; it can return the directory itself or accessors for a
 * named file or subdirectory.
 */
namespace Tobii.GameHub.Next.Infrastructure.FileSystem
{
    public interface IReadOnlyDirectoryAccessor : IDirectoryInfo
    {
        IReadOnlyDirectory GetDirectory();
        IReadOnlyFileAccessor AccessContainedFile(string fileName);
        IReadOnlyDirectoryAccessor AccessSubDirectory(string directoryName);
    }
}
