// Stands in for SharpDX.DirectInput (DirectInput devices). Plain stand-in: the only game controllers
// attached are the vJoy devices the vJoy driver stand-in holds ("vJoy Device", one axis per vJoy
// axis, no buttons, no POV); the keyboard, mouse and joysticks always read at rest.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SharpDX.DirectInput
{
    public enum DeviceClass
    {
        GameControl
    }

    public enum DeviceEnumerationFlags
    {
        AttachedOnly
    }

    public enum DeviceType
    {
        Joystick,
        Gamepad,
        FirstPerson
    }

    [Flags]
    public enum CooperativeLevel
    {
        NonExclusive = 2,
        Background = 8
    }

    public class DeviceInstance
    {
        public Guid InstanceGuid { get; set; }

        public Guid ProductGuid { get; set; }

        public string InstanceName { get; set; }

        public DeviceType Type { get; set; }

        public SharpDX.Multimedia.UsageId Usage { get; set; }
    }

    public class DirectInput : IDisposable
    {
        internal static readonly Guid VJoyProductGuid = new Guid("BEAD1234-0000-0000-0000-504944564944");

        public IList<DeviceInstance> GetDevices()
        {
            return vJoyInterface.NativeMethods.GetDevices().Keys.Select(number => new DeviceInstance
            {
                InstanceGuid = VJoyInstanceGuid(number),
                ProductGuid = VJoyProductGuid,
                InstanceName = "vJoy Device",
                Type = DeviceType.Joystick,
                Usage = SharpDX.Multimedia.UsageId.GenericJoystick
            }).ToList();
        }

        public IList<DeviceInstance> GetDevices(DeviceClass deviceClass, DeviceEnumerationFlags flags)
        {
            // Both arguments are ignored here, so every vJoy device is returned whatever class or
            // flags are asked for; SharpDX filters by them.
            return GetDevices();
        }

        internal static Guid VJoyInstanceGuid(uint deviceNumber)
        {
            return new Guid((int)deviceNumber, 0x1234, 0x5678, 0x56, 0x4A, 0x6F, 0x79, 0x44, 0x65, 0x76, 0x00);
        }

        public void Dispose()
        {
        }
    }

    public abstract class Device<TState> : IDisposable where TState : class, new()
    {
        public void Acquire()
        {
        }

        public void Unacquire()
        {
        }

        public void SetCooperativeLevel(IntPtr windowHandle, CooperativeLevel level)
        {
        }

        /// <summary>
        /// The state is left as passed in, so every device reads at rest; SharpDX fills it from the
        /// device.
        /// </summary>
        public void GetCurrentState(ref TState state)
        {
        }

        public void Dispose()
        {
        }
    }

    public class Keyboard : Device<KeyboardState>
    {
        public Keyboard(DirectInput directInput)
        {
        }
    }

    public class Mouse : Device<MouseState>
    {
        public Mouse(DirectInput directInput)
        {
        }
    }

    public class Joystick : Device<JoystickState>
    {
        /// <summary>
        /// A GUID that names no vJoy device leaves every count at zero here; SharpDX throws.
        /// </summary>
        public Joystick(DirectInput directInput, Guid deviceGuid)
        {
            foreach (var device in vJoyInterface.NativeMethods.GetDevices())
            {
                if (DirectInput.VJoyInstanceGuid(device.Key) == deviceGuid)
                {
                    Capabilities.AxeCount = device.Value.Length;
                    Capabilities.Subtype = 257;
                }
            }
        }

        public Capabilities Capabilities { get; } = new Capabilities();
    }

    public class Capabilities
    {
        public int AxeCount { get; set; }
        public int ButtonCount { get; set; }
        public int PovCount { get; set; }
        public int Subtype { get; set; }
    }

    public class KeyboardState
    {
        public List<Key> PressedKeys { get; } = new List<Key>();

        public bool IsPressed(Key key)
        {
            return PressedKeys.Contains(key);
        }
    }

    public class MouseState
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
        public bool[] Buttons { get; } = new bool[8];
    }

    public class JoystickState
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
        public int RotationX { get; set; }
        public int RotationY { get; set; }
        public int RotationZ { get; set; }
        public int VelocityX { get; set; }
        public int VelocityY { get; set; }
        public int VelocityZ { get; set; }
        public int AngularVelocityX { get; set; }
        public int AngularVelocityY { get; set; }
        public int AngularVelocityZ { get; set; }
        public int AccelerationX { get; set; }
        public int AccelerationY { get; set; }
        public int AccelerationZ { get; set; }
        public int AngularAccelerationX { get; set; }
        public int AngularAccelerationY { get; set; }
        public int AngularAccelerationZ { get; set; }
        public int ForceX { get; set; }
        public int ForceY { get; set; }
        public int ForceZ { get; set; }
        public int TorqueX { get; set; }
        public int TorqueY { get; set; }
        public int TorqueZ { get; set; }
        public int[] PointOfViewControllers { get; } = { -1, -1, -1, -1 };
        public int[] Sliders { get; } = new int[2];
        public int[] VelocitySliders { get; } = new int[2];
        public int[] AccelerationSliders { get; } = new int[2];
        public int[] ForceSliders { get; } = new int[2];
        public bool[] Buttons { get; } = new bool[128];
    }
}
