/*
 * Builds a hotkey from settings; HotkeyController skips any binding that gets null.
 */
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Infrastructure.Input
{
    public interface IHotkeyFactory
    {
        IHotkey CreateHotkey(HotkeySettings settings);
    }
}
