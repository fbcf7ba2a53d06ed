/*
 * Writable directory contracts. Each one redeclares the read-only lookups with writable return
 * types, which hides the members inherited from IReadOnlyDirectory and IReadOnlyDirectoryAccessor,
 * so an implementing class must supply both forms.
 */
using System.Collections.Generic;

namespace Tobii.GameHub.Next.Infrastructure.FileSystem
{
    public interface IDirectory : IReadOnlyDirectory, IDirectoryAccessor
    {
        IEnumerable<IFile> FindFiles(string pattern, bool recursive);
        IEnumerable<IFile> GetContainedFiles();
        IEnumerable<IDirectory> GetSubDirectories();
        IFile FindContainedFile(string fileName);
        IDirectory FindSubDirectory(string directoryName);
        IFileAccessor AccessContainedFile(string fileName);
        IDirectoryAccessor AccessSubDirectory(string directoryName);
    }

    /// <summary>
    /// Combines directory info with EnsureExists and Delete; GetDirectory reaches the full
    /// directory.
    /// </summary>
    public interface IDirectoryAccessor : IReadOnlyDirectoryAccessor, IDirectoryInfo, IWritableDirectory
    {
        IDirectory GetDirectory();
        IFileAccessor AccessContainedFile(string fileName);
        IDirectoryAccessor AccessSubDirectory(string directoryName);
    }
}
