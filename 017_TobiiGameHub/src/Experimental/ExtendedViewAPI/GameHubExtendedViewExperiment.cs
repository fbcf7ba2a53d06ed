/*
 * Experiment exposing an output view model: the injected factory is called on the first Load, and
 * every later Load returns that same instance, so its screen state persists between loads.
 */
using System;
using Tobii.GameHub.Experimental.ExtendedViewAPI.ViewModels;

namespace Tobii.GameHub.Experimental.ExtendedViewAPI
{
	public class GameHubExtendedViewExperiment : IGameHubExperiment
	{
		/// <summary>
		/// Called at most once, from the first Load.
		/// </summary>
		Func<ExtendedViewAPIViewModel> _extendedViewAPIViewModelFactory { get; }
		public string Name => "Output";
		public string Description => "Outputs the Game Hub signal";

		private ExtendedViewAPIViewModel _extendedViewAPIViewModel;

		public Caliburn.Micro.Screen Load()
		{
			if (_extendedViewAPIViewModel == null)
			{
				_extendedViewAPIViewModel = _extendedViewAPIViewModelFactory();
			}
			return _extendedViewAPIViewModel;
		}

		public GameHubExtendedViewExperiment(Func<ExtendedViewAPIViewModel> extendedViewAPIViewModel)
		{
			_extendedViewAPIViewModelFactory = extendedViewAPIViewModel;
		}
	}
}
