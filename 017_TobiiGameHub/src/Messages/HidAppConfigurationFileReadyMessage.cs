/*
 * Message with a settable readiness flag and accompanying text.
 */
namespace Tobii.GameHub.Messages
{
	public class HidAppConfigurationFileReadyMessage
	{
		public bool IsReady
		{
			get; set;
		}

		public string Text
		{
			get; set;
		}
	}
}
