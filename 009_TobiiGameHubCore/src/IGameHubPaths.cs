/*
 * Hub locations: writable cache and settings directories, a read-only embedded-content directory,
 * and two directories given only as path strings.
 */
using Tobii.GameHub.Next.Infrastructure.FileSystem;

namespace Tobii.GameHub.Core
{
    public interface IGameHubPaths
    {
        IDirectoryAccessor CacheDirectory { get; }
        IDirectoryAccessor SettingsDirectory { get; }

        IReadOnlyDirectoryAccessor EmbeddedContentDirectory { get; }

        string UnityGameModsDirectoryPath { get; }

        string FreeTrackDirectoryPath { get; }
    }
}
