/*
 * An input device that may need configuring, can be checked for availability, and is activated,
 * optionally for a process, then deactivated.
 */
using Tobii.GameHub.Core.Process;

namespace Tobii.GameHub.Domain.Hids
{
    public interface IHid
    {
        string Name { get; }
        
        bool RequiresConfiguration { get; }

        HidConfigureResult Configure();
        
        bool CheckAvailability();
        
        void Activate(IProcessInfo processInfo = null);
        
        void Deactivate();
    }
}
