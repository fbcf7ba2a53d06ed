/*
 * Contracts for an object with a settable name, a persister that stores objects by instance name,
 * and a serializer that reads and writes objects at file paths.
 */
namespace Tobii.Gaming.Common.Net.Abstractions
{
    public interface INameable
    {
        string Name { get; set; }
    }

    public interface IPersister
    {
        void Save<T>(T @object, string instanceName);

        T Load<T>(string instanceName);
    }

    public interface IFileSerializer
    {
        void Serialize<T>(T objectToSerialize, string filePath);

        T Deserialize<T>(string filePath);
    }
}
