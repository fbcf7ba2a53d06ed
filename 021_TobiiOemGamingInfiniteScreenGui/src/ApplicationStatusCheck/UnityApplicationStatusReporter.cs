/*
 * Reporter for SupportedUnityApplication; its status check is empty, so no presenter messages are
 * sent.
 */
using Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ApplicationStatusCheck
{
    public class UnityApplicationStatusReporter : BaseApplicationStatusReporter<SupportedUnityApplication>
    {
        public override void CheckApplicationStatus()
        {

        }
    }
}
