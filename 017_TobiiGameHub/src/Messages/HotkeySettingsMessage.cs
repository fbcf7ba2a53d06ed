/*
 * Mutable message for choosing a hotkey: settings, description, target and preview flag, with a
 * localized resource as the default prompt.
 */
using Tobii.GameHub.Infrastructure.Input.Hotkeys;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Messages
{
	public class HotkeySettingsMessage
	{
		public HotkeySettings HotkeyInfo { get; set; }
		public string HotkeyDescription { get; set; }
		public string Message { get; set; } = Properties.Resources.ChooseHotkey;
		public IHotkeyTarget Target { get; set; }
		public bool RaisePreviewEvents { get; set; }
	}
}
