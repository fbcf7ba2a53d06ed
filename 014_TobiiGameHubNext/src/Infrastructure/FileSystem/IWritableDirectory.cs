/*
 * Write operations on a directory: make sure it exists, or delete it.
 */
namespace Tobii.GameHub.Next.Infrastructure.FileSystem
{
    public interface IWritableDirectory : IDirectoryInfo
    {
        void EnsureExists();
        void Delete();
    }
}
