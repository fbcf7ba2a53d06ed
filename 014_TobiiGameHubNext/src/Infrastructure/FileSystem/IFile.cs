namespace Tobii.GameHub.Next.Infrastructure.FileSystem
{
    /// <summary>
    /// An existing file that can be read and written.
    /// </summary>
    public interface IFile : IReadOnlyFile, IFileAccessor
    {
    }
}
