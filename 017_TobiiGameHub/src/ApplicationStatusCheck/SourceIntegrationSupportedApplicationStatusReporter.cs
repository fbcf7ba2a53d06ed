/*
 * Reporter for SourceIntegrationSupportedApplication; its status check does nothing, so the
 * presenter gets no messages.
 */
using Tobii.GameHub.Domain;

namespace Tobii.GameHub.ApplicationStatusCheck
{
    public class SourceIntegrationSupportedApplicationStatusReporter : BaseApplicationStatusReporter<SourceIntegrationSupportedApplication>
    {
        public override void CheckApplicationStatus()
        {
            // Not yet supported
        }
    }
}
