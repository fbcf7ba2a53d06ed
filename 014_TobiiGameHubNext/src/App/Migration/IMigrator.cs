/*
 * Contract for migrating stored settings and profiles from a read-only source to a writable
 * target, and one profile file for import.
 */
using System;
using System.Threading.Tasks;
using Tobii.GameHub.Next.Infrastructure.FileSystem;

namespace Tobii.GameHub.Next.App.Migration
{
    public interface IMigrator
    {
        Version CutOffVersion { get; }

        Task MigrateSettingsAndProfilesAsync(IReadOnlyFileSystem sourceFileSystem, IFileSystem targetFileSystem, Version writeVersion);

        Task MigrateProfileForImportAsync(IReadOnlyFile sourceFile, IFileAccessor targetFile);
    }
}
