/*
 * Builds hotkey objects from hotkey settings through a delegate passed in at construction.
 * Settings that are unassigned or only a preview never reach the delegate and produce null, so
 * callers get no hotkey object for them.
 */
using System;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Input;

namespace Tobii.GameHub.Infrastructure.Input.Hotkeys
{
    public class HotkeyFactory : IHotkeyFactory
    {
        private readonly Func<HotkeySettings, IHotkey> _createHotkey;

        public HotkeyFactory(Func<HotkeySettings, IHotkey> createHotkey)
        {
            _createHotkey = createHotkey;
        }

        public IHotkey CreateHotkey(HotkeySettings settings)
        {
            if (settings is UnassignedHotkeySettings || settings is PreviewHotkeySettings)
            {
                return null;
            }
            
            return _createHotkey(settings);
        }
    }
}
