/*
 * Message to open the main window, optionally topmost; topmost defaults to false.
 */
namespace Tobii.GameHub.Messages
{
	public class OpenMainWindowMessage
	{
		public OpenMainWindowMessage(bool topMost = false)
		{
			TopMost = topMost;
		}

		public bool TopMost;
	}
}
