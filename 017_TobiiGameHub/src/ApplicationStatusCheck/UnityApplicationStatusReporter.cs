/*
 * Reporter for SupportedUnityApplication; every base method, including the status check, does
 * nothing.
 */
using Tobii.GameHub.Domain.SupportedUnity;

namespace Tobii.GameHub.ApplicationStatusCheck
{
    public class UnityApplicationStatusReporter : BaseApplicationStatusReporter<SupportedUnityApplication>
    {
        public override void CheckApplicationStatus()
        {
            // Not yet supported
        }
    }
}
