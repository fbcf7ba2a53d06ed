/*
 * Manages one named value under the current user's Run key, which Windows reads at logon to start
 * programs. Enable rewrites the value, Disable removes it, and ValueExists reports whether it is
 * present.
 */
using System.Diagnostics;
using Microsoft.Win32;
using Tobii.Oem.Gaming.Common.Extensions;

namespace Tobii.Oem.Gaming.Common.Registry
{
	public abstract class AutostartRegistryKey : CurrentUserRegistryKey
	{
		private readonly string _autostartRegistryValueName;

		protected AutostartRegistryKey(string autostartRegistryValueName)
			: base(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run")
		{
			_autostartRegistryValueName = autostartRegistryValueName;
		}

		public bool ValueExists
		{
			get { return RegistryKey.GetValue(_autostartRegistryValueName).IsNotNull(); }
		}

		public void Enable()
		{
			Disable();
			// Writes the running executable's path in quotes, so a path with spaces stays one
			// token, followed by a -hidden argument.
			RegistryKey.SetValue(_autostartRegistryValueName, "\"" + Process.GetCurrentProcess().MainModule.FileName + "\" -hidden");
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
