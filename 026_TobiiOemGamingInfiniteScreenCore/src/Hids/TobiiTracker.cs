using System;
using Tobii.GameIntegration.Net;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Hids
{
	/// <summary>
	/// The eye tracker as an input HID: head rotation in degrees, head position in millimetres
	/// and gaze from -1 to 1 across the screen (y up), read from the eye-tracking engine on each
	/// Read.
	/// </summary>
	public class TobiiTracker : EightAxisHid, ITobiiTracker
	{
		/// <summary>
		/// Rotation in degrees, position in millimetres within ±500, gaze from -1 to 1.
		/// </summary>
		public TobiiTracker()
			: base(new HidAxis("Yaw", new DoubleValueRange(-180, 180)),
				new HidAxis("Pitch", new DoubleValueRange(-180, 180)),
				new HidAxis("Roll", new DoubleValueRange(-180, 180)),
				new HidAxis("X", new DoubleValueRange(-500, 500)),
				new HidAxis("Y", new DoubleValueRange(-500, 500)),
				new HidAxis("Z", new DoubleValueRange(-500, 500)),
				new HidAxis("GazeX", new DoubleValueRange(-1, 1)),
				new HidAxis("GazeY", new DoubleValueRange(-1, 1)))
		{
		}

		public event EventHandler GazeLost;

		/// <summary>
		/// Both ids are empty.
		/// </summary>
		public override Guid ProductGuid => Guid.Empty;

		public override Guid DeviceGuid => Guid.Empty;

		public override string Name => "Eye tracker";

		public override bool RequiresConfiguration => false;

		public TobiiTrackerDeviceInfo DeviceInfo
		{
			get
			{
				// GetTrackerInfo can return null; head pose then counts as not supported.
				var trackerInfo = TobiiGameIntegrationApi.GetTrackerInfo();
				return new TobiiTrackerDeviceInfo
				{
					IsHeadPoseSupported = trackerInfo != null && trackerInfo.Capabilities.HasFlag(CapabilityFlags.Head)
				};
			}
		}

		public override bool CheckAvailability()
		{
			TobiiGameIntegrationApi.UpdateTrackerInfos();
			return TobiiGameIntegrationApi.IsTrackerConnected();
		}

		public override void Activate()
		{
			TobiiGameIntegrationApi.UpdateTrackerInfos();
		}

		public override void Read(double interpolationFactor)
		{
			// Update comes first so the Try calls below return the latest data.
			TobiiGameIntegrationApi.Update();

			if (TobiiGameIntegrationApi.TryGetLatestGazePoint(out var gazePoint))
			{
				GazeX.Value = gazePoint.X;
				GazeY.Value = gazePoint.Y;
			}
			else
			{
				// Raised on every Read without a gaze point; GazeX and GazeY keep their last
				// values.
				GazeLost?.Invoke(this, EventArgs.Empty);
			}

			// Without a head pose the six head axes keep their last values, and no event is
			// raised.
			if (TobiiGameIntegrationApi.TryGetLatestHeadPose(out var headPose))
			{
				Yaw.Value = headPose.Rotation.Yaw;
				Pitch.Value = headPose.Rotation.Pitch;
				Roll.Value = headPose.Rotation.Roll;
				X.Value = headPose.Position.X;
				Y.Value = headPose.Position.Y;
				Z.Value = headPose.Position.Z;
			}
		}
	}
}
