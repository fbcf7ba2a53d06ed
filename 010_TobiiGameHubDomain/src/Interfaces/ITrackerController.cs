/*
 * Points tracking at a process's window, or stops tracking it.
 */
using Tobii.GameHub.Core.Process;

namespace Tobii.GameHub.Domain.Interfaces
{
    public interface ITrackerController
    {
        void TrackWindowFor(IProcessInfo process);
        void StopTrackingWindow();
    }
}
