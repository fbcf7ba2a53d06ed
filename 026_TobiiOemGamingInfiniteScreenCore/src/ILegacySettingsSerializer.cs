/*
 * Reads and writes settings objects by subfolder and object name; reads come in class and struct
 * forms, and the struct form and one class form take a default value.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Core
{
	public interface ILegacySettingsSerializer
	{
		T DeserializeSettings<T>(string subfolderName, string objectName) where T : class;
		T DeserializeSettings<T>(string subfolderName, string objectName, T defaultValue) where T : class;
		T DeserializeSettingsStruct<T>(string subfolderName, string objectName, T defaultValue) where T : struct;
		void SerializeSettings<T>(string subfolderName, string objectName, T serializationTarget) where T : class;
	}
}
