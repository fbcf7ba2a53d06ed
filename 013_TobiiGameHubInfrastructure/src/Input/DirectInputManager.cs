/*
 * One shared lock object that keyboard and mouse take around DirectInput calls.
 */
namespace Tobii.GameHub.Infrastructure.Input
{
    public class DirectInputManager
    {
        public readonly object DirectInputLock = new object();
    }
}
