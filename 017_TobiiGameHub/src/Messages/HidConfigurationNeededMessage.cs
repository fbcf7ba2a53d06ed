/*
 * Message with a needed flag and text for a failed attempt.
 */
namespace Tobii.GameHub.Messages
{
	public class HidConfigurationNeededMessage
	{
		public bool IsNeeded
		{
			get; set;
		}
		public string FailedAttemptText
		{
			get; set;
		}
	}
}
