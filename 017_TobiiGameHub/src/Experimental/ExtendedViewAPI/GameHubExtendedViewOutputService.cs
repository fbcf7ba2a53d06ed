/*
 * Acts as a six-axis output device that sends head pose to a list of outputs. The caller sets the
 * six pose properties and then calls Write, which passes them to each output whose Enabled flag is
 * set at that moment. Start and Stop drive the extended view feature, which is created with this
 * object as its device and started against the current process. Configuration, availability,
 * activation and reading do nothing.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Domain.Hids;
using Tobii.GameHub.Domain.SupportedHid;
using Tobii.GameHub.Infrastructure.Process;
using static Tobii.GameHub.Next.Core.Model.FeatureConfiguration;

namespace Tobii.GameHub.Experimental.ExtendedViewAPI
{
	public class GameHubExtendedViewOutputService : IExtendedViewOutputService, ISixAxisOutputHid
	{
		public ExtendedViewFeature Feature { get; }
		public IList<IGameHubExtendedViewOutput> Outputs { get; }

		/// <summary>
		/// Pose values are kept until they are set again; nothing here resets them, so every Write
		/// sends the last values set.
		/// </summary>
		public float YawDegrees { get; set; }
		public float PitchDegrees { get; set; }
		public float RollDegrees { get; set; }
		public float XMillimeters { get; set; }
		public float YMillimeters { get; set; }
		public float ZMillimeters { get; set; }

		public string Name => "Extended View Api";
		public bool RequiresConfiguration => false;

		public GameHubExtendedViewOutputService(
			ExtendedViewFeature.Factory extendedViewFeatureFactory,
			IEnumerable<IGameHubExtendedViewOutput> outputs)
		{
			// The identity lambda leaves the feature's default configuration unchanged.
			Feature = extendedViewFeatureFactory.Invoke(this, defaultConfig => defaultConfig);
			// Copied into a new list that is owned by this service and not by the injected
			// sequence.
			Outputs = new List<IGameHubExtendedViewOutput>(outputs);
		}

		public void Start()
		{
			// The feature is started against this application's own process, identified by its id
			// and name.
			Process thisProcess = Process.GetCurrentProcess();
			var processInfo = new Infrastructure.Process.ProcessInfo(thisProcess.Id, thisProcess.ProcessName);
			Feature.Start(processInfo);
		}

		public void Stop() => Feature.Stop();

		public HidConfigureResult Configure() => HidConfigureResult.ConfigurationNotRequired;

		public bool CheckAvailability() => true;

		public void Activate(IProcessInfo processInfo = null)
		{
		}

		public void Deactivate()
		{
		}

		public void Read(double interpolationFactor, bool isGazeOnly)
		{
		}

		public void Write(double interpolationFactor)
		{
			// Enabled is checked on every Write, so switching an output on or off takes effect on
			// the next call; interpolationFactor is not used.
			var outputs = Outputs.Where(o => o.Enabled);
			foreach (var output in outputs)
			{
				output.Write(YawDegrees, PitchDegrees, RollDegrees, XMillimeters, YMillimeters, ZMillimeters);
			}
		}
	}
}
