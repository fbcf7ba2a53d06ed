/*
 * Modes for an enable/disable hotkey: toggle, hold to enable, or hold to disable.
 */
namespace Tobii.GameHub.Next.Core.Model
{
    public enum EnableDisableHotkeyMode
    {
        Toggle,
        HoldToEnable,
        HoldToDisable
    }
}
