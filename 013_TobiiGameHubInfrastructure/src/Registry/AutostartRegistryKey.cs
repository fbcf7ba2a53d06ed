/*
 * Reads and writes one named value under the current user's Run key, which holds a command line
 * launched at login. Enable builds that command from the entry assembly's location, Disable
 * deletes the value, and ShouldStartAsHidden reports whether the stored command carries the
 * -hidden flag. Subclasses only choose the value name.
 */
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Tobii.GameHub.Core.Registry;
using Tobii.Gaming.Common.Net.Extensions;

namespace Tobii.GameHub.Infrastructure.Registry
{
    internal abstract class AutostartRegistryKey : CurrentUserRegistryKey, IAutostartRegistryKey
    {
        private readonly string _autostartRegistryValueName;

        protected AutostartRegistryKey(string autostartRegistryValueName)
            : base("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run")
        {
            _autostartRegistryValueName = autostartRegistryValueName;
        }

        public bool ValueExists
        {
            get
            {
                return RegistryKey.GetValue(_autostartRegistryValueName).IsNotNull();
            }
        }

        public bool ShouldStartAsHidden
        {
            get
            {
                if (ValueExists)
                {
                    var startValue = RegistryKey.GetValue(_autostartRegistryValueName).ToString();
                    // A plain substring test, so both hidden forms written by Enable (the bare "
                    // -hidden" and the quoted --process-start-args form) match.
                    if (startValue.Contains("-hidden"))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public void Enable(bool hidden)
        {
            // Removing any old value first means every Enable rewrites the command from the
            // current executable path.
            Disable();

            var entryAssembly = Assembly.GetEntryAssembly();
            var entryAssemblyInfo = new FileInfo(entryAssembly.Location);
            var runValue = $@"""{entryAssemblyInfo.FullName}""";

            var isSquirrelInstall = entryAssemblyInfo.Directory.Name.StartsWith("app-");
            if (isSquirrelInstall)
            {
                var updateFile = new FileInfo(Path.Combine(entryAssemblyInfo.Directory.Parent.FullName, "update.exe"));
                if (updateFile.Exists)
                {
                    runValue = $@"""{updateFile.FullName}""  --processStart ""{entryAssemblyInfo.Name}""";
                }
            }

            if (hidden)
            {
                if (isSquirrelInstall)
                {
                    runValue += @" --process-start-args ""-hidden""";
                }
                else
                {
                    runValue += " -hidden";
                }
            }

            RegistryKey.SetValue(_autostartRegistryValueName, runValue);
        }

        public void Disable()
        {
            if (ValueExists)
            {
                RegistryKey.DeleteValue(_autostartRegistryValueName, false);
            }
        }
    }
}
