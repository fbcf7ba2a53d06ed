/*
 * Message carrying an onboarding fragment view model, set only at construction.
 */
using Tobii.GameHub.ViewModels;

namespace Tobii.GameHub.Messages
{
	public class NewFragmentMessage
	{
		public NewFragmentMessage(IOnboardingFragmentViewModel fragment)
		{
			Fragment = fragment;
		}

		public IOnboardingFragmentViewModel Fragment { get; private set; }
	}
}
