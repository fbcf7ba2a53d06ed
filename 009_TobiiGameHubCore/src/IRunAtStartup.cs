/*
 * Startup task contract: one parameterless Run call with no result.
 */
namespace Tobii.GameHub.Core
{
    public interface IRunAtStartup
    {
        void Run();
    }
}
