/*
 * Drives a vJoy virtual joystick as an eight-axis device, with rotation axes written to RX, RY and
 * RZ, position to X, Y and Z, and gaze to the two sliders. The device number comes from the
 * registry key and is kept only if it is 1 to 16. Configure creates the device when its layout
 * doesn't match and stores the number back. Activate, which uses the number Configure may have
 * changed, acquires the device and reloads every axis range. Write then sends smoothed values each
 * frame, and DeviceGuid is found through DirectInput and cached per device number.
 */
using System;
using System.Linq;
using SharpDX.DirectInput;
using Tobii.Common.Logging;
using Tobii.Common.Mathematics;
using Tobii.Oem.Gaming.Common.Extensions;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Exceptions;
using Tobii.Oem.Gaming.InfiniteScreen.Core.HidAxes;
using Tobii.Oem.Gaming.VJoyAdapter;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Hids
{
	public class VJoy : EightAxisHid
	{
		/// <summary>
		/// DirectInput devices whose ProductGuid equals this are the candidates GetVJoyDeviceGuid
		/// inspects.
		/// </summary>
		public static readonly Guid VJoyProductGuid = new Guid("BEAD1234-0000-0000-0000-504944564944");

		/// <summary>
		/// A candidate counts as this device only if it shows eight axes, no buttons, no POV hats
		/// and this subtype value.
		/// </summary>
		private const int AxeCount = 8;
		private const int ButtonCount = 0;
		private const int PovCount = 0;
		private const int Subtype = 257;

		private readonly InfiniteScreenRegistryKey _infiniteScreenRegistryKey;
		/// <summary>
		/// The vJoy device number, 1 to 16 when set and 0 when unset; Configure may replace it.
		/// </summary>
		private uint _deviceNumber;
		private Guid _deviceGuid;
		/// <summary>
		/// The device number that _deviceGuid was found for; while it equals _deviceNumber, the
		/// cached GUID is reused without enumerating.
		/// </summary>
		private uint _deviceNumberThatGuidIsValidFor;

		/// <summary>
		/// Smoothed outputs from the previous Write; they start at 0 and move toward the axis
		/// values by the interpolation factor each frame.
		/// </summary>
		private double _previousYawValue;
		private double _previousPitchValue;
		private double _previousRollValue;

		private double _previousXValue;
		private double _previousYValue;
		private double _previousZValue;

		private double _previousGazeXValue;
		private double _previousGazeYValue;

		/// <summary>
		/// Each axis range is read from vJoy for the registry's number, which is 0 if none is
		/// valid; Activate reads the ranges again once the device is acquired.
		/// </summary>
		public VJoy(InfiniteScreenRegistryKey infiniteScreenRegistryKey)
			: base(new ClampedHidAxis("RotationX", GetHidAxisRange(HidUsage.HID_USAGE_RX, ReadVJoyDeviceNumberFromRegistry(infiniteScreenRegistryKey))),
				new ClampedHidAxis("RotationY", GetHidAxisRange(HidUsage.HID_USAGE_RY, ReadVJoyDeviceNumberFromRegistry(infiniteScreenRegistryKey))),
				new ClampedHidAxis("RotationZ", GetHidAxisRange(HidUsage.HID_USAGE_RZ, ReadVJoyDeviceNumberFromRegistry(infiniteScreenRegistryKey))),
				new ClampedHidAxis("X", GetHidAxisRange(HidUsage.HID_USAGE_X, ReadVJoyDeviceNumberFromRegistry(infiniteScreenRegistryKey))),
				new ClampedHidAxis("Y", GetHidAxisRange(HidUsage.HID_USAGE_Y, ReadVJoyDeviceNumberFromRegistry(infiniteScreenRegistryKey))),
				new ClampedHidAxis("Z", GetHidAxisRange(HidUsage.HID_USAGE_Z, ReadVJoyDeviceNumberFromRegistry(infiniteScreenRegistryKey))),
				new ClampedHidAxis("Slider0", GetHidAxisRange(HidUsage.HID_USAGE_SL0, ReadVJoyDeviceNumberFromRegistry(infiniteScreenRegistryKey))),
				new ClampedHidAxis("Slider1", GetHidAxisRange(HidUsage.HID_USAGE_SL1, ReadVJoyDeviceNumberFromRegistry(infiniteScreenRegistryKey))))
		{
			_infiniteScreenRegistryKey = infiniteScreenRegistryKey;

			_deviceNumber = ReadVJoyDeviceNumberFromRegistry(infiniteScreenRegistryKey);
		}

		public override Guid ProductGuid => VJoyProductGuid;

		/// <summary>
		/// A read can enumerate and open DirectInput devices whenever the cache doesn't match the
		/// current number.
		/// </summary>
		public override Guid DeviceGuid => GetVJoyDeviceGuid();
		private Guid GetVJoyDeviceGuid()
		{
			// With number 0 there is nothing to look up, so the cached value is returned; it stays
			// Guid.Empty until a lookup succeeds.
			if (_deviceNumberThatGuidIsValidFor == _deviceNumber || _deviceNumber == 0)
			{
				return _deviceGuid;
			}

			using (DirectInput directInput = new DirectInput())
			{
				// Every device with the vJoy product GUID is opened in turn to read its
				// capabilities.
				var devices = directInput.GetDevices()
					.Where(directInputDevice => directInputDevice.ProductGuid.Equals(VJoyProductGuid)).ToList();
				DeviceInstance availableVJoyDevice = null;

				foreach (var directInputDevice in devices)
				{
					using (var joystick = new Joystick(directInput, directInputDevice.InstanceGuid))
					{
						// Check this candidate for our special VJoys config, if we can't detect it directly, warn the user that there's
						// at least one right answer and move on, we don't handle multiple such devices.
						if (!(joystick.Capabilities.AxeCount == AxeCount && joystick.Capabilities.ButtonCount == ButtonCount &&
							joystick.Capabilities.PovCount == PovCount && joystick.Capabilities.Subtype == Subtype))
						{
							continue;
						}

						// The first matching device is kept; each later match only logs a warning.
						if (availableVJoyDevice.IsNull())
						{
							availableVJoyDevice = directInputDevice;
						}
						else
						{
							this.LogWarning("Multiple vJoy devices configured identically, assuming our device is the first we found.");
						}
					}
				}

				// If nothing matched, the cache and its number stay unchanged, so the next read
				// searches again.
				if (availableVJoyDevice.IsNotNull())
				{
					_deviceGuid = availableVJoyDevice.InstanceGuid;
					_deviceNumberThatGuidIsValidFor = _deviceNumber;
				}
			}

			return _deviceGuid;
		}

		public override string Name => "VJoy";

		/// <summary>
		/// True only when a number is set, vJoy lists a device with that number, the device has all
		/// eight axes used here, and it has no wheel or POV axis.
		/// </summary>
		private bool IsProperlyConfigured => (!_deviceNumber.Equals(0)
						&& VJoyUtility.FindAllExistingVJoyDevices().Any(deviceNumber => deviceNumber == _deviceNumber)
						&& VJoyInterfaceWrap.VJoyDeviceAxisExist(_deviceNumber, HidUsage.HID_USAGE_X)
						&& VJoyInterfaceWrap.VJoyDeviceAxisExist(_deviceNumber, HidUsage.HID_USAGE_Y)
						&& VJoyInterfaceWrap.VJoyDeviceAxisExist(_deviceNumber, HidUsage.HID_USAGE_Z)
						&& VJoyInterfaceWrap.VJoyDeviceAxisExist(_deviceNumber, HidUsage.HID_USAGE_RX)
						&& VJoyInterfaceWrap.VJoyDeviceAxisExist(_deviceNumber, HidUsage.HID_USAGE_RY)
						&& VJoyInterfaceWrap.VJoyDeviceAxisExist(_deviceNumber, HidUsage.HID_USAGE_RZ)
						&& VJoyInterfaceWrap.VJoyDeviceAxisExist(_deviceNumber, HidUsage.HID_USAGE_SL0)
						&& VJoyInterfaceWrap.VJoyDeviceAxisExist(_deviceNumber, HidUsage.HID_USAGE_SL1)
						&& !VJoyInterfaceWrap.VJoyDeviceAxisExist(_deviceNumber, HidUsage.HID_USAGE_WHL)
						&& !VJoyInterfaceWrap.VJoyDeviceAxisExist(_deviceNumber, HidUsage.HID_USAGE_POV));

		public override bool RequiresConfiguration => true;

		public override bool CheckAvailability()
		{
			// The driver is checked first, so the device checks are skipped when vJoy is disabled.
			return VJoyInterfaceWrap.VJoyEnabled() && IsProperlyConfigured;
		}

		public override void Configure()
		{
			// With vJoy disabled, nothing is created and the number isn't saved.
			if (!VJoyInterfaceWrap.VJoyEnabled())
			{
				return;
			}

			if (!IsProperlyConfigured)
			{
				// Number 0 means the registry held no valid number, so the first missing number
				// vJoy reports is taken.
				if (_deviceNumber.Equals(0))
				{
					_deviceNumber = GetNewDeviceNumber();
				}

				// After a successful create, the device must read as free for Activate to acquire
				// it; any other status, or a failed create, throws with the number, result and
				// status.
				var createResult = VJoyUtility.ForceCreateVJoyDevice(_deviceNumber);
				if (createResult == VJoyExecuteResult.Success)
				{
					var vJoyDeviceStatus = VJoyInterfaceWrap.ReadVJoyDeviceStatus(_deviceNumber);
					if (!vJoyDeviceStatus.Equals(VJoyDeviceStatus.VJD_STAT_FREE))
					{
						throw new VJoyException(_deviceNumber, createResult, vJoyDeviceStatus);
					}
				}
				else
				{
					throw new VJoyException(_deviceNumber, createResult, VJoyDeviceStatus.VJD_STAT_UNKN);
				}
			}

			// Runs both when the device was already fine and after creating it, so the registry
			// keeps the number in use.
			SaveVJoyDeviceNumberToRegistry(_deviceNumber);
		}

		public override void Activate()
		{
			// If acquiring fails this throws, and the axis ranges keep their earlier values.
			if (!VJoyInterfaceWrap.AcquireVJoyDevice(_deviceNumber))
			{
                throw new VJoyException("Could not aquire VJoy device #" + _deviceNumber);
            }

			// Ranges are read again because the constructor may have read them for another number,
			// or before the device existed.
			Yaw.Range = GetHidAxisRange(HidUsage.HID_USAGE_RX, _deviceNumber);
			Pitch.Range = GetHidAxisRange(HidUsage.HID_USAGE_RY, _deviceNumber);
			Roll.Range = GetHidAxisRange(HidUsage.HID_USAGE_RZ, _deviceNumber);
			X.Range = GetHidAxisRange(HidUsage.HID_USAGE_X, _deviceNumber);
			Y.Range = GetHidAxisRange(HidUsage.HID_USAGE_Y, _deviceNumber);
			Z.Range = GetHidAxisRange(HidUsage.HID_USAGE_Z, _deviceNumber);
			GazeX.Range = GetHidAxisRange(HidUsage.HID_USAGE_SL0, _deviceNumber);
			GazeY.Range = GetHidAxisRange(HidUsage.HID_USAGE_SL1, _deviceNumber);
		}

		public override void Deactivate()
		{
			base.Deactivate();
			VJoyInterfaceWrap.RelinquishVJoyDevice(_deviceNumber);
		}

		// Index of our device among the DirectInput joystick and gamepad devices
		public int FindDirectInputJoystickIndex()
		{
			using (DirectInput directInput = new DirectInput())
			{
				var devices = directInput.GetDevices();

				var deviceGuid = DeviceGuid;

				// Only joystick- or gamepad-like devices listed before ours are counted; for
				// example, a gamepad, then a keyboard, then our device gives index 1.
				int i = 0;

				foreach (var directInputDeviceInstance in devices)
				{
					if (directInputDeviceInstance.InstanceGuid.Equals(deviceGuid))
					{
						return i;
					}
					if (directInputDeviceInstance.Usage == SharpDX.Multimedia.UsageId.GenericJoystick ||
						 directInputDeviceInstance.Usage == SharpDX.Multimedia.UsageId.GenericGamepad ||
						 directInputDeviceInstance.Type == DeviceType.Joystick ||
						 directInputDeviceInstance.Type == DeviceType.FirstPerson)
					{
						i++;
					}
				}
			}
			// Reached when no DirectInput device carries our GUID.
			throw new VJoyException("Could not find DirectInput index for VJoy device #" + _deviceNumber);
		}

		/// <summary>
		/// Walks the devices like FindDirectInputJoystickIndex but counts only devices whose
		/// instance name is "vJoy Device", ignoring case, so the result is our position among vJoy
		/// devices.
		/// </summary>
		public int FindDirectInputJoystickVJoyIndex()
		{
			using (DirectInput directInput = new DirectInput())
			{
				var devices = directInput.GetDevices();

				var deviceGuid = DeviceGuid;

				int i = 0;

				foreach (var directInputDeviceInstance in devices)
				{
					if (directInputDeviceInstance.InstanceGuid.Equals(deviceGuid))
					{
						return i;
					}
					if (directInputDeviceInstance.InstanceName.Equals("vJoy Device",
						StringComparison.OrdinalIgnoreCase))
					{
						i++;
					}
				}
			}
			throw new VJoyException("Could not find DirectInput index for VJoy device #" + _deviceNumber);
		}

		private static DoubleValueRange GetHidAxisRange(HidUsage axis, uint deviceNumber)
		{
			// Uses the axis limits vJoy reports for that device number and axis.
			return new DoubleValueRange(VJoyInterfaceWrap.VJoyDeviceAxisMin(deviceNumber, axis), VJoyInterfaceWrap.VJoyDeviceAxisMax(deviceNumber, axis));
		}

		private static uint GetNewDeviceNumber()
		{
			// A null result means no free number, which becomes an exception rather than 0, since
			// 0 means unset here.
			var result = VJoyUtility.FindFirstMissingDeviceNumber();

			if (!result.HasValue)
			{
				throw new VJoyException("Can't find a free VJoyDevice. Please make sure there is an unused device available and restart Infinite Screen.");
			}

			return result.Value;
		}

		private static uint ReadVJoyDeviceNumberFromRegistry(InfiniteScreenRegistryKey infiniteScreenRegistryKey)
		{
			var registryValue = infiniteScreenRegistryKey.VJoyDeviceNumber;

			// A missing or out-of-range value, such as 17, gives 0.
			if (registryValue.HasValue && registryValue >= 1 && registryValue <= 16)
			{
				return registryValue.Value;
			}

			return 0;
		}

		public uint DeviceNumber => _deviceNumber;

		public int GetActiveVJoyDeviceIndex()
		{
			// Converts the number to a zero-based index among existing devices by subtracting the
			// missing numbers up to it; with number 4 and number 2 missing this gives 4 - 1 - 1 =
			// 2, and with number 0 it gives -1.
			int activeVJoyDeviceNumber = (int)_deviceNumber;
			for (uint i = 1; i <= _deviceNumber; ++i)
			{
				if (VJoyInterfaceWrap.ReadVJoyDeviceStatus(i) == VJoyDeviceStatus.VJD_STAT_MISS)
				{
					activeVJoyDeviceNumber--;
				}
			}
			return activeVJoyDeviceNumber - 1;
		}

		public override void Write(double interpolationFactor)
		{
			// The base Write runs first, and then each output moves toward its axis value; with
			// factor 0.5, previous 0 and value 100, the sent values are 50, then 75, truncated to
			// int.
			base.Write(interpolationFactor);

			_previousYawValue += (Yaw.Value - _previousYawValue) * interpolationFactor;
			_previousPitchValue += (Pitch.Value - _previousPitchValue) * interpolationFactor;
			_previousRollValue += (Roll.Value - _previousRollValue) * interpolationFactor;

			_previousXValue += (X.Value - _previousXValue) * interpolationFactor;
			_previousYValue += (Y.Value - _previousYValue) * interpolationFactor;
			_previousZValue += (Z.Value - _previousZValue) * interpolationFactor;

			_previousGazeXValue += (GazeX.Value - _previousGazeXValue) * interpolationFactor;
			_previousGazeYValue += (GazeY.Value - _previousGazeYValue) * interpolationFactor;

			VJoyInterfaceWrap.SetAxis((int)_previousYawValue, _deviceNumber, HidUsage.HID_USAGE_RX);
			VJoyInterfaceWrap.SetAxis((int)_previousPitchValue, _deviceNumber, HidUsage.HID_USAGE_RY);
			VJoyInterfaceWrap.SetAxis((int)_previousRollValue, _deviceNumber, HidUsage.HID_USAGE_RZ);
			VJoyInterfaceWrap.SetAxis((int)_previousXValue, _deviceNumber, HidUsage.HID_USAGE_X);
			VJoyInterfaceWrap.SetAxis((int)_previousYValue, _deviceNumber, HidUsage.HID_USAGE_Y);
			VJoyInterfaceWrap.SetAxis((int)_previousZValue, _deviceNumber, HidUsage.HID_USAGE_Z);

			VJoyInterfaceWrap.SetAxis((int)GazeX.Value, _deviceNumber, HidUsage.HID_USAGE_SL0);
			VJoyInterfaceWrap.SetAxis((int)GazeY.Value, _deviceNumber, HidUsage.HID_USAGE_SL1);
		}

		protected override void DisposeManagedResources()
		{
			base.DisposeManagedResources();
			// Disposal also releases the vJoy device through Deactivate, after the base cleanup.
			Deactivate();
		}

		private void SaveVJoyDeviceNumberToRegistry(uint vJoyDeviceNumber)
		{
			// Persists the number so the next constructor reads it back from the key.
			_infiniteScreenRegistryKey.VJoyDeviceNumber = vJoyDeviceNumber;
		}
	}
}
