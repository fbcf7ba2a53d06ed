/*
 * Message carrying the screen to activate, set only at construction.
 */
using Caliburn.Micro;

namespace Tobii.GameHub.Messages
{
	public class ActivateScreenMessage
	{
		public Screen ActiveItem { get; private set; }

		public ActivateScreenMessage(Screen item)
		{
			ActiveItem = item;
		}
	}
}
