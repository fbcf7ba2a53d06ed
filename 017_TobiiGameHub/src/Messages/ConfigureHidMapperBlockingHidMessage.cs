/*
 * Message carrying one settable flag that says whether to show a popup.
 */
namespace Tobii.GameHub.Messages
{
	public class ConfigureHidMapperBlockingHidMessage
	{
		public ConfigureHidMapperBlockingHidMessage(bool showPopup)
		{
			ShowPopup = showPopup;
		}

		public bool ShowPopup { get; set; }
	}
}
