/*
 * Presents the profile settings dialog as a reactive window by publishing its view model instead
 * of opening a window of its own. Show builds the adapter view model from the factory, connects
 * its deactivation to Closed and publishes it on the UI thread. Close closes and disposes the view
 * model. Hide is not supported.
 */
using System;
using System.ComponentModel.Composition;
using AbreVinci.Embryo.ReactiveUI;
using Caliburn.Micro;
using Tobii.GameHub.Messages;
using Tobii.GameHub.Next.ViewModels;
using Tobii.GameHub.ViewModels;

namespace Tobii.GameHub.NextAdapters
{
	public class ProfileSettingsWindowAdapter : IReactiveWindow
	{
		private readonly Func<ProfileSettingsDialogViewModel> _createProfileSettingsDialogViewModel;
		private readonly ProfileSettingsDialogAdapterViewModel.Factory _profileSettingsDialogAdapterViewModelFactory;
		private readonly IEventAggregator _eventAggregator;
		private ProfileSettingsDialogAdapterViewModel _viewModel;

		public ProfileSettingsWindowAdapter(
			Func<ProfileSettingsDialogViewModel> createProfileSettingsDialogViewModel,
			ProfileSettingsDialogAdapterViewModel.Factory profileSettingsDialogAdapterViewModelFactory,
			IEventAggregator eventAggregator)
		{
			_createProfileSettingsDialogViewModel = createProfileSettingsDialogViewModel;
			_profileSettingsDialogAdapterViewModelFactory = profileSettingsDialogAdapterViewModelFactory;
			_eventAggregator = eventAggregator;
		}

		public void Show()
		{
			// Each Show builds a new view model, and the factory receives the creation function
			// rather than an instance.
			_viewModel = _profileSettingsDialogAdapterViewModelFactory(_createProfileSettingsDialogViewModel);

			// Any deactivation of the view model is reported to the owner as Closed.
			_viewModel.Deactivated += (_, _) =>
			{
				Closed?.Invoke(this, EventArgs.Empty);
			};

			_eventAggregator.BeginPublishOnUIThread(new ProfileSettingsMessage { ViewModel = _viewModel });
		}

		public void Hide() => throw new NotSupportedException();
		public void Close()
		{
			// The view model is closed before it is disposed, and clearing the field makes a
			// second Close do nothing.
			_viewModel?.TryClose();
			_viewModel?.Dispose();
			_viewModel = null;
		}

		public object Content => _viewModel;

		public event EventHandler Closed;
	}
}
