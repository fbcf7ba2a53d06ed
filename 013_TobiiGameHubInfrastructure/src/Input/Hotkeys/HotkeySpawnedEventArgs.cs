/*
 * Carries the hotkey settings of a newly spawned hotkey, set once in the constructor.
 */
using System;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Infrastructure.Input.Hotkeys
{
    public class HotkeySpawnedEventArgs : EventArgs
    {
        public HotkeySettings NewHotkey { get; private set; }

        public HotkeySpawnedEventArgs(HotkeySettings newHotkey)
        {
            NewHotkey = newHotkey;
        }
    }
}
