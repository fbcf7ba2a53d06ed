/*
 * Status codes for a shared-memory link: a keep-running or stop signal, and connection progress or
 * error states.
 */
namespace Tobii.GameHub.Domain.HidApis
{
    public enum GameHubToSharedMemoryStatus
    {
        KeepRunning,
        Stop
    }

    public enum SharedMemoryStatus
    {
        Starting,
        Connecting,
        Connected,
        ErrorStart,
        /// <summary>
        /// An alias of ErrorStart, so both names share one value, and every error code follows it.
        /// </summary>
        ErrorCreatingSharedMemory = ErrorStart,
        ErrorCreateEvent,
        ErrorLoadingDll,
        ErrorOpen,
        ErrorSubscribeToSystemEvent,
        ErrorEventAbandoned,
        ErrorEventWaitFailed
    }
}
