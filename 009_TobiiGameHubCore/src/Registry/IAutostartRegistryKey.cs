/*
 * Autostart entry: it checks presence and hidden mode, and enables (optionally hidden) or
 * disables.
 */
namespace Tobii.GameHub.Core.Registry
{
    public interface IAutostartRegistryKey
    {
        bool ValueExists { get; }
        bool ShouldStartAsHidden { get; }
        void Enable(bool hidden);
        void Disable();
    }
}
