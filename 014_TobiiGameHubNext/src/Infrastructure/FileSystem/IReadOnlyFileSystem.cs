/*
 * Read-only file system addressed by path: checks whether a file or directory exists, finds files
 * and directories, and gives accessors for either.
 */
namespace Tobii.GameHub.Next.Infrastructure.FileSystem
{
    public interface IReadOnlyFileSystem
    {
        bool FileExists(string filePath);
        bool DirectoryExists(string directoryPath);
        IReadOnlyFile FindFile(string filePath);
        IReadOnlyDirectory FindDirectory(string directoryPath);
        IReadOnlyFileAccessor AccessFile(string filePath);
        IReadOnlyDirectoryAccessor AccessDirectory(string directoryPath);
    }
}
