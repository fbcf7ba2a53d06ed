using System;
using System.ComponentModel;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Infrastructure.Input.Hotkeys
{
    /// <summary>
    /// Decides whether the modifiers in the given settings are acceptable.
    /// </summary>
    public interface IHotkeyModifierValidator
    {
        bool ValidateModifiers(HotkeySettings settings);
    }

    /// <summary>
    /// Captures the next hotkey pressed on any input device.
    /// </summary>
    public interface IHotkeySpawner
    {
        event EventHandler<HotkeySpawnedEventArgs> NewHotkeySpawned;

        /// <summary>
        /// Read-only; StartCapturing and StopCapturing are the members that control capturing.
        /// </summary>
        bool Enabled { get; }
        bool RaisePreviewEvents { get; set; }
        bool IgnoreLeftAndRightMouse { get; set; }

        void StartCapturing();
        void StopCapturing();
    }

    /// <summary>
    /// Hands a captured hotkey to the target that asked for one.
    /// </summary>
    public interface IHotkeyRelay : INotifyPropertyChanged
    {
        HotkeySettings HotkeySettings { get; }
        string HotkeyWarning { get; }

        /// <summary>
        /// The relay remembers which target the next captured hotkey belongs to.
        /// </summary>
        void SetHotkeyFor(IHotkeyTarget hotkeyTarget, bool raisePreviewEvents);
        void Apply();
        void StartCapturing();
        void StopCapturing();
        void Unassign();
        void SetIgnoreLeftAndRightMouse(bool ignoreLeftAndRightMouse);
    }

    public interface IHotkeyTarget
    {
        HotkeySettings HotkeySettings { get; }

        /// <summary>
        /// Returns the settings the target accepts and reports any problem through hotkeyWarning.
        /// </summary>
        HotkeySettings Verify(HotkeySettings hotkeySettings, out string hotkeyWarning);
        void SetHotkey(HotkeySettings hotkeySettings);
    }

    public interface IHotkeySuspension
    {
        bool AreHotkeysSuspended { get; }
    }
}
