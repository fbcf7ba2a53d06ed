/*
 * A directory's identity and state: its path, its name and whether it exists.
 */
namespace Tobii.GameHub.Next.Infrastructure.FileSystem
{
    public interface IDirectoryInfo
    {
        string Path { get; }
        string Name { get; }
        bool Exists { get; }
    }
}
