using System;
using Tobii.Oem.Gaming.InfiniteScreen.Core.HidApis;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Hids
{
	/// <summary>
	/// SimConnect output: moves the simulator camera by head rotation in degrees and position in
	/// metres, relative to the pilot's eye point.
	/// </summary>
	public class SimConnectHid : SixAxisHid
	{
		private static readonly Guid SimConnectProductGuid = new Guid("9d3f5a2c-1b7e-4c64-8f0a-6e2d4b9c3a17");

		private readonly SimConnectApi _simConnectApi;
		private double _yaw, _pitch, _roll, _x, _y, _z;

		/// <summary>
		/// Rotation in degrees (pitch ±90, yaw and roll ±180) and position within ±0.5 m of the eye
		/// point.
		/// </summary>
		public SimConnectHid(SimConnectApi simConnectApi)
			: base(new HidAxis("Yaw", new DoubleValueRange(-180, 180)), new HidAxis("Pitch", new DoubleValueRange(-90, 90)), new HidAxis("Roll", new DoubleValueRange(-180, 180)),
				new HidAxis("X", new DoubleValueRange(-0.5, 0.5)), new HidAxis("Y", new DoubleValueRange(-0.5, 0.5)), new HidAxis("Z", new DoubleValueRange(-0.5, 0.5)))
		{
			_simConnectApi = simConnectApi;
		}

		/// <summary>
		/// Product and device use the same fixed id.
		/// </summary>
		public override Guid ProductGuid => SimConnectProductGuid;

		public override Guid DeviceGuid => SimConnectProductGuid;

		public override string Name => "SimConnect";

		public override bool RequiresConfiguration => false;

		public override bool CheckAvailability()
		{
			return _simConnectApi.IsLibraryAvailable();
		}

		public override void Activate()
		{
			_simConnectApi.Open();
		}

		public override void Deactivate()
		{
			base.Deactivate();
			_simConnectApi.Close();
		}

		public override void Write(double interpolationFactor)
		{
			base.Write(interpolationFactor);

			// Each write moves the sent value by interpolationFactor of the remaining gap. Target
			// 10, sent 0, factor 0.5: 5, then 7.5. A factor of 1 jumps; 0 holds.
			_yaw += (Yaw.Value - _yaw) * interpolationFactor;
			_pitch += (Pitch.Value - _pitch) * interpolationFactor;
			_roll += (Roll.Value - _roll) * interpolationFactor;
			_x += (X.Value - _x) * interpolationFactor;
			_y += (Y.Value - _y) * interpolationFactor;
			_z += (Z.Value - _z) * interpolationFactor;

			// The call takes position first, then pitch, roll, yaw, which is not the field order.
			_simConnectApi.CameraSetRelative6Dof((float)_x, (float)_y, (float)_z, (float)_pitch, (float)_roll, (float)_yaw);
		}
	}
}
