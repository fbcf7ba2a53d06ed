/*
 * Maps a reactive window name to a window adapter. Only the profile settings dialog name is
 * handled, and any other name throws NotImplementedException.
 */
using System;
using System.ComponentModel.Composition;
using AbreVinci.Embryo.ReactiveUI;
using Caliburn.Micro;
using Tobii.GameHub.Next.ViewModels;
using Tobii.GameHub.ViewModels;

namespace Tobii.GameHub.NextAdapters
{
	public class WindowAdapterFactory : IReactiveWindowFactory
	{
		private readonly ProfileSettingsDialogAdapterViewModel.Factory _profileSettingsDialogAdapterViewModelFactory;
		private readonly IEventAggregator _eventAggregator;

		public WindowAdapterFactory(
			ProfileSettingsDialogAdapterViewModel.Factory profileSettingsDialogAdapterViewModelFactory,
			IEventAggregator eventAggregator)
		{
			_profileSettingsDialogAdapterViewModelFactory = profileSettingsDialogAdapterViewModelFactory;
			_eventAggregator = eventAggregator;
		}
		public IReactiveWindow CreateWindow<TViewModel>(string windowName, Func<TViewModel> createViewModel)
		{
			// Creation stays deferred until the adapter calls the wrapper. Because the wrapper
			// uses an as-cast, a TViewModel that is not a ProfileSettingsDialogViewModel gives the
			// adapter null.
			return windowName switch
			{
				"ProfileSettingsDialog" => new ProfileSettingsWindowAdapter(
					() => createViewModel() as ProfileSettingsDialogViewModel,
					_profileSettingsDialogAdapterViewModelFactory,
					_eventAggregator
				),
				_ => throw new System.NotImplementedException()
			};
		}
	}
}
