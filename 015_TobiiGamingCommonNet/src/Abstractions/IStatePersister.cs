/*
 * Contract for saving and loading a state object of type T, exposed read-only.
 */
namespace Tobii.Gaming.Common.Net.Abstractions
{
    public interface IStatePersister<out T>
    {
        void Save();

        void Load();

        T State { get; }
    }
}
