/*
 * Message carrying a profile settings view model as an untyped object.
 */
namespace Tobii.GameHub.Messages
{
	public class ProfileSettingsMessage
	{
		public object ViewModel { get; set; }
	}
}
