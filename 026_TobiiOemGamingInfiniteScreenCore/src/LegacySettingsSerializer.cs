using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Tobii.Common.Logging;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core
{
	/// <summary>
	/// Settings of earlier versions: one data contract XML file per object,
	/// %LOCALAPPDATA%\&lt;product&gt;\&lt;subfolder&gt;\&lt;object name&gt;.xml. What cannot be read gives the default.
	/// </summary>
	public class LegacySettingsSerializer : ILegacySettingsSerializer
	{
		private readonly string _rootDir;

		public LegacySettingsSerializer()
		{
			// Without an entry assembly or product attribute, the files sit directly under
			// LocalApplicationData.
			var productName = Assembly.GetEntryAssembly()?
				.GetCustomAttributes(typeof(AssemblyProductAttribute), false)
				.Cast<AssemblyProductAttribute>()
				.FirstOrDefault()?.Product ?? string.Empty;

			_rootDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), productName);
		}

		public T DeserializeSettings<T>(string subfolderName, string objectName) where T : class
		{
			// With a null default, a missing or unreadable file gives null.
			return DeserializeSettings<T>(subfolderName, objectName, null);
		}

		public T DeserializeSettings<T>(string subfolderName, string objectName, T defaultValue) where T : class
		{
			return Read(subfolderName, objectName, defaultValue);
		}

		/// <summary>
		/// A separate method because of the struct constraint; it shares Read with the class
		/// overloads.
		/// </summary>
		public T DeserializeSettingsStruct<T>(string subfolderName, string objectName, T defaultValue) where T : struct
		{
			return Read(subfolderName, objectName, defaultValue);
		}

		public void SerializeSettings<T>(string subfolderName, string objectName, T serializationTarget) where T : class
		{
			var path = GetPath(subfolderName, objectName);
			// The folder is created first; File.Create overwrites an existing file.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (var stream = File.Create(path))
			{
				new DataContractSerializer(typeof(T)).WriteObject(stream, serializationTarget);
			}
		}

		private T Read<T>(string subfolderName, string objectName, T defaultValue)
		{
			var path = GetPath(subfolderName, objectName);
			// A missing file gives the default without logging; only a failed read logs a warning.
			if (!File.Exists(path))
			{
				return defaultValue;
			}

			try
			{
				using (var stream = File.OpenRead(path))
				{
					return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
				}
			}
			catch (Exception exception)
			{
				this.LogWarning($"Could not read the settings file '{path}'", exception);
				return defaultValue;
			}
		}

		private string GetPath(string subfolderName, string objectName)
		{
			return Path.Combine(_rootDir, subfolderName, objectName + ".xml");
		}
	}
}
