/*
 * Filters the injected experiment exports by phase and feature toggles, and creates only the ones
 * that pass. LoadAll checks each export's metadata through ShouldLoad before reading Value, so
 * experiments that fail the check are not constructed here. The load toggle overrides every phase
 * check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tobii.GameHub.Core.FeatureToggles.Toggles;

namespace Tobii.GameHub.Experimental
{
	public class ExperimentsRepo
	{
		private IEnumerable<Lazy<IGameHubExperiment, ExperimentalAttribute>> _experiments;
		private readonly LoadExperimentFeatureToggle _loadExperimentFeatureToggle;
		private readonly AlphaFeatureToggle _alphaFeatureToggle;
		private readonly BetaFeatureToggle _betaFeatureToggle;

		public IEnumerable<IGameHubExperiment> LoadAll()
		{
			// ToList runs the filter and creation at call time, so the toggles are read on each
			// call.
			return _experiments.Where(e => ShouldLoad(e)).Select(e => e.Value).ToList();
		}

		/// <summary>
		/// True when at least one toggle is on that could let some phase load.
		/// </summary>
		public bool Enabled => _alphaFeatureToggle.Enabled || _betaFeatureToggle.Enabled || _loadExperimentFeatureToggle.Enabled;

		public ExperimentsRepo(IEnumerable<Lazy<IGameHubExperiment, ExperimentalAttribute>> experiments,
			LoadExperimentFeatureToggle loadExperimentFeatureToggle,
			AlphaFeatureToggle alphaFeatureToggle,
			BetaFeatureToggle betaFeatureToggle)
		{
			_loadExperimentFeatureToggle = loadExperimentFeatureToggle;
			_alphaFeatureToggle = alphaFeatureToggle;
			_betaFeatureToggle = betaFeatureToggle;
			_experiments = experiments;
		}

		private bool ShouldLoad(Lazy<IGameHubExperiment, ExperimentalAttribute> experiment)
		{
			// This toggle on its own loads every experiment, whatever its phase.
			if (_loadExperimentFeatureToggle.Enabled)
			{
				return true;
			}

			// Example: a Beta experiment loads when either the Beta or the Alpha toggle is on, and
			// an Alpha one needs Alpha. Experimental, or any other phase, loads only through the
			// load toggle.
			switch (experiment.Metadata.Phase)
			{
				case ExperimentalPhase.Alpha: 
					return _alphaFeatureToggle.Enabled;
				case ExperimentalPhase.Beta: 
					return _betaFeatureToggle.Enabled || _alphaFeatureToggle.Enabled;
				default: 
					return false;
			}
		}
	}
}
