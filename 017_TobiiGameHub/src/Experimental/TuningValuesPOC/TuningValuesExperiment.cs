/*
 * Alpha-phase experiment, so it loads only when the Alpha or load toggle is on. It builds its
 * tuning values view model on the first Load and reuses it afterwards.
 */
using System;
using Tobii.GameHub.Experimental.TuningValuesPOC.ViewModels;

namespace Tobii.GameHub.Experimental.TuningValuesPOC
{
	[Experimental(ExperimentalPhase.Alpha)]
	public class TuningValuesExperiment : IGameHubExperiment
	{
		private readonly Func<TuningValueRepositoryViewModel> _tuningValuesFactory;
		private TuningValueRepositoryViewModel _tuningValuesViewModel;
		public string Name => "TuningValues";
		public string Description => "Show TGI tuning values";

		public TuningValuesExperiment(Func<TuningValueRepositoryViewModel> tuningValuesFactory)
		{
			_tuningValuesFactory = tuningValuesFactory;
		}

		public Caliburn.Micro.Screen Load()
		{
			// Created once, so later loads keep the same list and any edits.
			if (_tuningValuesViewModel == null)
			{
				_tuningValuesViewModel = _tuningValuesFactory();
			}
			return _tuningValuesViewModel;
		}
	}
}
