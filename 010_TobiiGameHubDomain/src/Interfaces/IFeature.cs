/*
 * A per-game feature with separate enabled and running states: Enable and Disable toggle it, Start
 * binds it to a process and Stop ends that. Its settings are read and written as FeatureSettings.
 */
using System;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Domain.Interfaces
{
    public interface IFeature
    {
        event Action Committed;
        string Id { get; }
        bool IsEnabled { get; }
        bool IsRunning { get; }
        bool RequiresGaze { get; }
        bool RequiresHeadPose { get; }

        void Enable();
        void Disable();
        void Start(IProcessInfo process);
        void Stop();

        void UpdateFeatureSettings(FeatureSettings settings);

        FeatureSettings GetFeatureSettings();
    }
}
