/*
 * Read-only view of a directory: it can find files by pattern, recursively if asked, list the
 * files and subdirectories it contains, find one file or subdirectory by name, or give an accessor
 * for a named file or subdirectory.
 */
using System.Collections.Generic;

namespace Tobii.GameHub.Next.Infrastructure.FileSystem
{
    public interface IReadOnlyDirectory : IDirectoryInfo
    {
        IEnumerable<IReadOnlyFile> FindFiles(string pattern, bool recursive);
        IEnumerable<IReadOnlyFile> GetContainedFiles();
        IEnumerable<IReadOnlyDirectory> GetSubDirectories();
        IReadOnlyFile FindContainedFile(string fileName);
        IReadOnlyDirectory FindSubDirectory(string directoryName);
        IReadOnlyFileAccessor AccessContainedFile(string fileName);
        IReadOnlyDirectoryAccessor AccessSubDirectory(string directoryName);
    }
}
