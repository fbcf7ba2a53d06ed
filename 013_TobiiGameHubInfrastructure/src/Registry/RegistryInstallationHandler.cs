using Tobii.GameHub.Core.Registry;

namespace Tobii.GameHub.Infrastructure.Registry
{
    /// <summary>
    /// The installer hooks' registry work: install creates the app's key with onboarding shown; uninstall removes
    /// the autostart entry and the app's key.
    /// </summary>
    public static class RegistryInstallationHandler
    {
        public static void OnInstall()
        {
            using (var gameHubRegistryKey = new GameHubRegistryKey())
            {
                gameHubRegistryKey.ShowOnboardingInfo = true;
            }
        }

        public static void OnUninstall()
        {
            using (var autostartRegistryKey = new GameHubAutostartRegistryKey())
            {
                ((IAutostartRegistryKey)autostartRegistryKey).Disable();
            }

            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(GameHubRegistryKey.KeyPath, false);
        }
    }
}
