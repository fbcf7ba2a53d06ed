/*
 * Third-person camera feature whose state lives entirely in an IThirdPersonCameraSettings object.
 * Enabling, disabling and settings updates write to that object, and GetFeatureSettings reads it
 * back into a record. Start and Stop only flip IsRunning; no device is driven, and RecreateHotkeys
 * has an empty body.
 */
using System;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Domain.Hids;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Next.Infrastructure.Input;

namespace Tobii.GameHub.Domain.SupportedHid
{
    public class ThirdPersonCameraFeature : IFeature
    {
        private readonly IHotkeyFactory _hotkeyFactory;

        public ThirdPersonCameraFeature(IThirdPersonCameraSettings settings, IHotkeyFactory hotkeyFactory)
        {
            Settings = settings;
            _hotkeyFactory = hotkeyFactory;

            RecreateHotkeys();
            // The constructor always leaves the settings object enabled, overwriting whatever it
            // held.
            Enable();
        }

        public IThirdPersonCameraSettings Settings { get; }

        public event Action Committed;

        public string Id => Next.Core.Model.FeatureId.ThirdPersonCamera.Value;
        public bool IsEnabled => Settings.IsThirdPersonCameraEnabled;
        /// <summary>
        /// Set by Start and cleared by Stop; nothing else changes it.
        /// </summary>
        public bool IsRunning { get; private set; }
        public bool RequiresGaze => false;
        public bool RequiresHeadPose => false;

        public void Enable()
        {
            Settings.IsThirdPersonCameraEnabled = true;
        }

        public void Disable()
        {
            Settings.IsThirdPersonCameraEnabled = false;
        }

        public void Start(IProcessInfo process)
        {
            RecreateHotkeys();

            IsRunning = true;
        }

        public void Stop()
        {
            IsRunning = false;
        }

        public void UpdateFeatureSettings(Next.Core.Model.FeatureSettings settings)
        {
            // The cast throws InvalidCastException for any other FeatureSettings subtype. Each
            // field is copied into the settings object before Committed is raised.
            var tpcSettings = (Next.Core.Model.FeatureSettings.ThirdPersonCamera) settings;
            Settings.IsThirdPersonCameraEnabled = tpcSettings.IsEnabled;
            Settings.IsThirdPersonCameraOrbital = tpcSettings.IsOrbital;
            Settings.ThirdPersonCameraDistance = tpcSettings.Distance;
            Settings.IsThirdPersonCameraRollEnabled = tpcSettings.IsRollEnabled;
            Settings.IsThirdPersonCameraHeadPositionEnabled = tpcSettings.IsHeadPositionEnabled;

            Committed?.Invoke();
        }

        public Next.Core.Model.FeatureSettings GetFeatureSettings()
        {
            // A new record is built from the current values on each call.
            return new Next.Core.Model.FeatureSettings.ThirdPersonCamera(
                Settings.IsThirdPersonCameraEnabled,
                Settings.IsThirdPersonCameraOrbital,
                Settings.ThirdPersonCameraDistance,
                Settings.IsThirdPersonCameraRollEnabled,
                Settings.IsThirdPersonCameraHeadPositionEnabled
            );
        }

        public void RecreateHotkeys()
        {
        }

        public delegate ThirdPersonCameraFeature Factory(IThirdPersonCameraSettings settings);
    }
}
