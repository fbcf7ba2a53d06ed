/*
 * Implements the feature interface with no behavior: its four flags read false, and the lifecycle
 * and settings-update methods do nothing. Asking it for feature settings throws
 * NotSupportedException. Only the Id, given at construction and settable later, carries data.
 */
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Domain.UnityFeatures
{
    public class SourceIntegrationFeature : IFeature
    {
        public SourceIntegrationFeature(string id)
        {
            Id = id;
        }

        public event System.Action Committed;

        public string Id { get; set; }

        public bool IsEnabled { get; }

        public bool IsRunning { get; }

        public bool RequiresGaze { get; }

        public bool RequiresHeadPose { get; }

        public void Enable()
        {
        }

        public void Disable()
        {
        }

        public void Start(IProcessInfo process)
        {
        }

        public void Stop()
        {
        }

        public void UpdateFeatureSettings(FeatureSettings settings)
        {
        }

        public FeatureSettings GetFeatureSettings()
        {
            // Any caller that asks this feature for its settings gets this exception, never a
            // value.
            throw new System.NotSupportedException();
        }
    }
}
