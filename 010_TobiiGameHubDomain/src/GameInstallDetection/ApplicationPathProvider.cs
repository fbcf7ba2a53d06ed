/*
 * Looks up a launcher's install location in the local-machine registry on a worker thread. The
 * Steam and Epic wrappers each fix one key path and value name and forward to a shared
 * ApplicationPathProvider. The generic provider tries the 32-bit registry view first and falls
 * back to the 64-bit view, then reads the named value as an invariant-culture string. A missing
 * key or missing value gives null rather than an exception, so callers must check for null or
 * empty.
 */
namespace Tobii.GameHub.Domain.GameInstallDetection
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.Win32;

    public class SteamApplicationPathProvider : ISteamApplicationPathProvider
    {
        private readonly IApplicationPathProvider _internalApplicationPathProvider;
        /// <summary>
        /// Path under HKEY_LOCAL_MACHINE, opened by the generic provider in the 32-bit view before
        /// the 64-bit one.
        /// </summary>
        private const string RootKeyPath = @"SOFTWARE\Valve\Steam";
        private const string InstallPathValueName = @"InstallPath";

        public SteamApplicationPathProvider()
        {
            _internalApplicationPathProvider = new ApplicationPathProvider(RootKeyPath, InstallPathValueName);
        }

        public Task<string> FindPathAsync()
        {
            return _internalApplicationPathProvider.FindPathAsync();
        }
    }

    public class EpicApplicationPathProvider : IEpicApplicationPathProvider
    {
        private readonly IApplicationPathProvider _internalApplicationPathProvider;
        private const string RootKeyPath = @"SOFTWARE\Epic Games\EpicGamesLauncher";
        /// <summary>
        /// For Epic the value read is the launcher's data path, not a game folder; the Epic
        /// detector appends "Manifests" to it.
        /// </summary>
        private const string InstallPathValueName = @"AppDataPath";
        public EpicApplicationPathProvider()
        {
            _internalApplicationPathProvider = new ApplicationPathProvider(RootKeyPath, InstallPathValueName);
        }

        public Task<string> FindPathAsync()
        {
            return _internalApplicationPathProvider.FindPathAsync();
        }
    }

    public class ApplicationPathProvider : IApplicationPathProvider
    {
        private readonly string _rootKeyPath;
        private readonly string _installPathValueName;

        public ApplicationPathProvider(string rootKeyPath, string installPathValueName)
        {
            _rootKeyPath = rootKeyPath;
            _installPathValueName = installPathValueName;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1416:ApiNotSupported.WindowsOnly", Justification = "GameHub only supports Windows")]
        public Task<string> FindPathAsync()
        {
            // Registry access is synchronous, so it runs on the thread pool to keep the caller's
            // thread free.
            return Task.Run(() =>
            {
                using (var rootKey = RootKey)
                {
                    if (rootKey == null) return null;
                    var valueNames = rootKey.GetValueNames();
                    // Checking GetValueNames first makes an absent value yield null instead of the
                    // empty string Convert.ToString gives for a null object.
                    return valueNames.Contains(_installPathValueName) ? Convert.ToString(rootKey.GetValue(_installPathValueName), CultureInfo.InvariantCulture) : null;
                }
            });
        }

        /// <summary>
        /// Each access opens a fresh key, which the using block in FindPathAsync owns and disposes;
        /// the 64-bit view is tried only when the key is absent from the 32-bit view.
        /// </summary>
        private RegistryKey RootKey => OpenRootKey(RegistryView.Registry32) ?? OpenRootKey(RegistryView.Registry64);

        [SuppressMessage("Microsoft.Maintainability", "CA1416:ApiNotSupported.WindowsOnly", Justification = "GameHub only supports Windows")]
        private RegistryKey OpenRootKey(RegistryView registryView)
        {
            return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView).OpenSubKey(_rootKeyPath);
        }
    }
}
