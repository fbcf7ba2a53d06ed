/*
 * A file's identity: path, name with and without extension, and whether it exists.
 */
namespace Tobii.GameHub.Next.Infrastructure.FileSystem
{
    public interface IFileInfo
    {
        string Path { get; }
        bool Exists { get; }
        string Name { get; }
        string NameWithoutExtension { get; }
    }
}
