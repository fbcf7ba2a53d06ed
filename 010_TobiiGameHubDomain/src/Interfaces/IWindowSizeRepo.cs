/*
 * Persists a WindowSize through Save and restores it through Load.
 */
namespace Tobii.GameHub.Domain.Interfaces
{
    public interface IWindowSizeRepo
    {
        WindowSize Load();
        void Save(WindowSize size);
    }
}
