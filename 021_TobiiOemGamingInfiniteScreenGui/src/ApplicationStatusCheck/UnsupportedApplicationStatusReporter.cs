/*
 * Reporter for UnsupportedApplication; Initialize, the status check and Shutdown all do nothing.
 */
using Tobii.Oem.Gaming.GameHub.Domain;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ApplicationStatusCheck
{
    public class UnsupportedApplicationStatusReporter : BaseApplicationStatusReporter<UnsupportedApplication>
    {
        public override void CheckApplicationStatus()
        {

        }
    }
}
