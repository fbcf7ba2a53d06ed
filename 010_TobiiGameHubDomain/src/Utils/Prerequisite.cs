/*
 * Checks the local machine registry for a required runtime install. It opens two runtime keys and
 * six installer dependency keys, each disposed by its using block. OpenSubKey returns null for a
 * missing key, and a using block on null skips disposal.
 */
using Microsoft.Win32;

namespace Tobii.GameHub.Domain.Utils
{
    public class Prerequisite : IPrerequisite
    {
        public bool IsCorrectVcRedistInstalled()
        {
            //This method is used to determine whether we have VC_redist.x86.exe 12.0.40660.0 installed

            using (RegistryKey vcDependency1 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Dependencies\{042d26ef-3dbe-4c25-95d3-4c1b11b235a7}"))
            {
                using (RegistryKey vcDependency2 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Dependencies\{9dff3540-fc85-4ed5-ac84-9e3c7fd8bece}"))
                {
                    using (RegistryKey vcDependency3 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Dependencies\{ef6b00ec-13e1-4c25-9064-b2f383cb8412}"))
                    {
                        using (RegistryKey vcDependency4_1 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Dependencies\{61087a79-ac85-455c-934d-1fa22cc64f36}"))
                        {
                            using (RegistryKey vcDependency4_2 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Dependencies\{050d4fc8-5d48-4b8f-8972-47c82c46020f}"))
                            {
                                using (RegistryKey vcDependency5 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Dependencies\{f65db027-aff3-4070-886a-0d87064aabb1}"))
                                {
                                    using (var runtimeKeyX64 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\VisualStudio\12.0\VC\Runtimes\x64"))
                                    {
                                        using (var runtimeKeyX86 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\VisualStudio\12.0\VC\Runtimes\x86"))
                                        {
                                            // All dependencies are installed implies that VCRedist x86 is correctly installed
                                            var bothRuntimesInstalled =
                                                (runtimeKeyX64 != null && (runtimeKeyX64.GetValue("Installed") as int?) == 1) &&
                                                (runtimeKeyX86 != null && (runtimeKeyX86.GetValue("Installed") as int?) == 1);
                                            // Primary check: both runtime keys must exist and hold
                                            // an Installed value that is a boxed int equal to 1; a
                                            // missing key, a missing value or a value of another
                                            // type fails that side.
                                            if (bothRuntimesInstalled) return true;

                                            // Fallback when the runtime keys do not both report
                                            // installed: at least one of dependency keys 1, 3 and
                                            // 4_2 and at least one of 2, 4_1 and 5 must exist. For
                                            // example, keys 3 and 5 alone pass, while 1 and 3
                                            // alone do not.
                                            return (vcDependency1 != null || vcDependency3 != null || vcDependency4_2 != null) &&
                                                   (vcDependency2 != null || vcDependency4_1 != null || vcDependency5 != null);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
