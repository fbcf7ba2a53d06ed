/*
 * Builds the public installation API from an update URL and the process arguments. It wires
 * logging, the entry executable's file name, a factory for update managers, process exit and
 * restart behaviour into the internal implementation.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.Gaming.Squirrel.Net.Internal;
using Squirrel;

namespace Tobii.Gaming.Squirrel.Net
{
    public static class InstallationApiBootstrapper
    {
        public static IInstallationApi Create(string updateUrl, string[] commandLineArguments, ILogger logger = null)
        {
            // Logging is bridged into Splat only when a logger is supplied.
            if (logger != null)
                SplatLogAdapter.Register(logger);

            // Only the file name of the entry assembly is kept, for use in shortcuts and restart.
            var exeFilename = Path.GetFileName(Assembly.GetEntryAssembly().Location);

            // The URL "test" swaps in a debug manager reporting version 10.0.0 and sleeping via
            // Thread.Sleep; a new manager is built on each factory call.
            return new InstallationApi(
                () => updateUrl == "test" ? (IUpdateManager) new DebugUpdateManager(new NuGet.SemanticVersion("10.0.0"), Thread.Sleep) : new UpdateManager(updateUrl),
                logger,
                exeFilename,
                commandLineArguments,
                Environment.Exit,
                async exe =>
                {
                    // In test mode restart scheduling is skipped, leaving only the exit step.
                    if (updateUrl != "test")
                        await UpdateManager.RestartAppWhenExited(exe);
                });
        }
    }
}
