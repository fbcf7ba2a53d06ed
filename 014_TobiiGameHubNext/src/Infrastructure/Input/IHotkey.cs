/*
 * Hotkey that can be enabled or disabled, raises HotkeyTriggered and is disposable.
 */
using System;

namespace Tobii.GameHub.Next.Infrastructure.Input
{
    public interface IHotkey : IDisposable
    {
        bool Enabled { get; set; }

        event EventHandler<HotkeyTriggeredEventArgs> HotkeyTriggered;
    }
}
