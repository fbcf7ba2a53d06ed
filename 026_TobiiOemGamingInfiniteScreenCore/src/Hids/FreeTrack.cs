using System;
using Tobii.Oem.Gaming.InfiniteScreen.Core.HidApis;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Hids
{
	/// <summary>
	/// FreeTrack output: head rotation axes from -0.5 to 0.5, written to the FreeTrack record times
	/// each axis' rotation multiplier (2π gives radians from -π to π); position in millimetres.
	/// </summary>
	public class FreeTrack : SixAxisHid
	{
		public delegate FreeTrack Factory(double rotationMultiplierYaw, double rotationMultiplierPitch, double rotationMultiplierRoll);

		private static readonly Guid FreeTrackProductGuid = new Guid("4c8b2e10-6f1d-4a8e-9a53-2f0e6b1d7c01");

		private readonly FreeTrackApi _freeTrackApi;
		private readonly double _rotationMultiplierYaw;
		private readonly double _rotationMultiplierPitch;
		private readonly double _rotationMultiplierRoll;

		/// <summary>
		/// A Func&lt;double, FreeTrack&gt; gives all three multipliers the one value.
		/// </summary>
		public FreeTrack(FreeTrackApi freeTrackApi, double rotationMultiplierYaw, double rotationMultiplierPitch, double rotationMultiplierRoll)
			: base(new HidAxis("Yaw", new DoubleValueRange(-0.5, 0.5)), new HidAxis("Pitch", new DoubleValueRange(-0.5, 0.5)), new HidAxis("Roll", new DoubleValueRange(-0.5, 0.5)),
				new HidAxis("X", new DoubleValueRange(-500, 500)), new HidAxis("Y", new DoubleValueRange(-500, 500)), new HidAxis("Z", new DoubleValueRange(-500, 500)))
		{
			_freeTrackApi = freeTrackApi;
			_rotationMultiplierYaw = rotationMultiplierYaw;
			_rotationMultiplierPitch = rotationMultiplierPitch;
			_rotationMultiplierRoll = rotationMultiplierRoll;
		}

		public override Guid ProductGuid => FreeTrackProductGuid;

		public override Guid DeviceGuid => FreeTrackProductGuid;

		public override string Name => "FreeTrack";

		public override bool RequiresConfiguration => false;

		public override bool CheckAvailability()
		{
			return _freeTrackApi != null;
		}

		public override void Activate()
		{
		}

		/// <summary>
		/// Eases the record toward the axis values by the interpolation factor, then publishes it.
		/// </summary>
		public override void Write(double interpolationFactor)
		{
			base.Write(interpolationFactor);

			_freeTrackApi.Yaw += (float)((Yaw.Value * _rotationMultiplierYaw - _freeTrackApi.Yaw) * interpolationFactor);
			_freeTrackApi.Pitch += (float)((Pitch.Value * _rotationMultiplierPitch - _freeTrackApi.Pitch) * interpolationFactor);
			_freeTrackApi.Roll += (float)((Roll.Value * _rotationMultiplierRoll - _freeTrackApi.Roll) * interpolationFactor);
			_freeTrackApi.X += (float)((X.Value - _freeTrackApi.X) * interpolationFactor);
			_freeTrackApi.Y += (float)((Y.Value - _freeTrackApi.Y) * interpolationFactor);
			_freeTrackApi.Z += (float)((Z.Value - _freeTrackApi.Z) * interpolationFactor);

			_freeTrackApi.Write();
		}
	}
}
