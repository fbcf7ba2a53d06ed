/*
 * Writable file system: hides the read-only lookups with versions that return writable files,
 * directories and accessors, while the existence checks stay inherited.
 */
namespace Tobii.GameHub.Next.Infrastructure.FileSystem
{
    public interface IFileSystem : IReadOnlyFileSystem
    {
        IFile FindFile(string filePath);
        IDirectory FindDirectory(string directoryPath);
        IFileAccessor AccessFile(string filePath);
        IDirectoryAccessor AccessDirectory(string directoryPath);
    }
}
