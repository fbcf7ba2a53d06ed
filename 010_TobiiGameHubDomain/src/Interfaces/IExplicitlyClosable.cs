/*
 * Implemented by objects that can be told to quit on demand.
 */
namespace Tobii.GameHub.Domain.Interfaces
{
    public interface IExplicitlyClosable
    {
        void Quit();
    }
}
