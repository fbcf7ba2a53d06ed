/*
 * A legacy settings serializer that holds no data: writes are discarded and reads hand back the
 * caller's default, or null where no default is given.
 */
using Tobii.Oem.Gaming.InfiniteScreen.Core;

namespace Tobii.Oem.Gaming.GameHub.Tests.Helpers.Stubs
{
    public class SettingsSerializerStub : ILegacySettingsSerializer
    {
        public T DeserializeSettings<T>(string subfolderName, string objectName) where T : class
        {
            // With no default to fall back on, every read yields null whatever the type.
            return null;
        }

        public T DeserializeSettings<T>(string subfolderName, string objectName, T defaultValue) where T : class
        {
            return defaultValue;
        }

        public T DeserializeSettingsStruct<T>(string subfolderName, string objectName, T defaultValue) where T : struct
        {
            return defaultValue;
        }

        public void SerializeSettings<T>(string subfolderName, string objectName, T serializationTarget) where T : class
        {
        }
    }
}
