/*
 * Bindable title, message and details for a user notification screen, each starting as an empty
 * string.
 */
using Caliburn.Micro;

namespace Tobii.GameHub.ViewModels
{
	public class UserNotificationViewModel : Screen
	{
		private string _title = "";

		public string Title
		{
			get => _title;
			set => Set(ref _title, value);
		}

		private string _message = "";

		public string Message
		{
			get => _message;
			set => Set(ref _message, value);
		}

		private string _details = "";

		public string Details
		{
			get => _details;
			set => Set(ref _details, value);
		}


		public UserNotificationViewModel()
		{
		}
		public UserNotificationViewModel(string Title, string Message, string Details)
		{
			// Writes the fields directly, bypassing Set, so arguments are stored as given, null
			// included, with no notifications.
			_title = Title;
			_message = Message;
			_details = Details;
		}
	}
}
