/*
 * Tracks every attached DirectInput joystick or gamepad and turns polled state into change events.
 * TestForDevice enumerates present devices, opens and acquires each one not yet tracked against
 * the current window handle, and enables refresh. RefreshState reads each tracked device, compares
 * the reading with the stored state for the same instance GUID, and raises button, axis,
 * point-of-view and slider events for the differences. USB, window-handle and focus notifications
 * add, drop or rebuild devices, and DevicePluggedOut disables refresh once none remain. After
 * construction, _joysticks and _previousJoystickStates are changed only while ThreadLock is held.
 */
namespace Tobii.Oem.Gaming.Common.Input
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Extensions;
    using Notification;
    using Events;

    using SharpDX;
    using SharpDX.DirectInput;
    using Tobii.Common.Logging;

    public class DirectInputJoystick : DirectInputDevice, IJoystick
    {
        /// <summary>
        /// Product GUID that FindPresentDevices filters out through InvalidDeviceTypeProductGuids.
        /// </summary>
        private static readonly Guid VJoyProductGuid = new Guid("BEAD1234-0000-0000-0000-504944564944");
        /// <summary>
        /// Only enumerated instances whose DirectInput type is Joystick or Gamepad are tracked;
        /// other game-control devices are ignored.
        /// </summary>
        private static readonly IEnumerable<DeviceType> ValidDeviceTypes = new List<DeviceType> { SharpDX.DirectInput.DeviceType.Joystick, SharpDX.DirectInput.DeviceType.Gamepad };
        private static readonly IEnumerable<Guid> InvalidDeviceTypeProductGuids = new List<Guid> { VJoyProductGuid };

        /// <summary>
        /// Holds one acquired device per instance GUID; TestForDevice adds to it, while
        /// DevicePluggedOut and WindowFocusDetected dispose and remove entries.
        /// </summary>
        private List<JoystickEx> _joysticks;
        /// <summary>
        /// Holds the last reading per JoystickId, at most one entry each, as the baseline for the
        /// next comparison; it is cleared whenever any joystick is removed, so the next read of
        /// every remaining joystick raises no events.
        /// </summary>
        private List<DirectInputJoystickState> _previousJoystickStates;

        public DirectInputJoystick(
            DirectInput directInput, 
            IUsbNotifier usbNotifier, 
            IWindowHandleNotifier windowHandleNotifier, 
            IFocusNotifier focusNotifier)
            : base(directInput, windowHandleNotifier, focusNotifier, usbNotifier)
        {
            _joysticks = new List<JoystickEx>();
            _previousJoystickStates = new List<DirectInputJoystickState>();
            // Opens whatever matching devices are already attached, so refresh is enabled from
            // construction if any exist.
            TestForDevice();
        }

        /// <summary>
        /// Each event starts with an empty handler, so the Process methods invoke them without a
        /// null check.
        /// </summary>
        public event EventHandler<JoystickButtonEventArgs> ButtonDown = (a, b) => { };
        public event EventHandler<JoystickButtonEventArgs> ButtonUp = (a, b) => { };

        public event EventHandler<JoystickVector3EventArgs> PositionChanged = (a, b) => { };
        public event EventHandler<JoystickVector3EventArgs> RotationalPositionChanged = (a, b) => { };
        public event EventHandler<JoystickVector3EventArgs> VelocityChanged = (a, b) => { };
        public event EventHandler<JoystickVector3EventArgs> AngularVelocityChanged = (a, b) => { };
        public event EventHandler<JoystickVector3EventArgs> AccelerationChanged = (a, b) => { };
        public event EventHandler<JoystickVector3EventArgs> AngularAccelerationChanged = (a, b) => { };
        public event EventHandler<JoystickVector3EventArgs> ForceChanged = (a, b) => { };
        public event EventHandler<JoystickVector3EventArgs> TorqueChanged = (a, b) => { };

        public event EventHandler<JoystickPointOfViewControllerEventArgs> PointOfViewController0Changed = (a, b) => { };
        public event EventHandler<JoystickPointOfViewControllerEventArgs> PointOfViewController1Changed = (a, b) => { };
        public event EventHandler<JoystickPointOfViewControllerEventArgs> PointOfViewController2Changed = (a, b) => { };
        public event EventHandler<JoystickPointOfViewControllerEventArgs> PointOfViewController3Changed = (a, b) => { };

        public event EventHandler<JoystickSliderEventArgs> Slider0Changed = (a, b) => { };
        public event EventHandler<JoystickSliderEventArgs> Slider1Changed = (a, b) => { };
        public event EventHandler<JoystickSliderEventArgs> VelocitySlider0Changed = (a, b) => { };
        public event EventHandler<JoystickSliderEventArgs> VelocitySlider1Changed = (a, b) => { };
        public event EventHandler<JoystickSliderEventArgs> AccelerationSlider0Changed = (a, b) => { };
        public event EventHandler<JoystickSliderEventArgs> AccelerationSlider1Changed = (a, b) => { };
        public event EventHandler<JoystickSliderEventArgs> ForceSlider0Changed = (a, b) => { };
        public event EventHandler<JoystickSliderEventArgs> ForceSlider1Changed = (a, b) => { };

        /// <summary>
        /// Returns the same list that RefreshState updates in place, not a copy.
        /// </summary>
        public List<DirectInputJoystickState> MostRecentJoystickStates
        {
            get { return _previousJoystickStates; }
        }

        public List<DirectInputJoystickButton> AllPressedButtonsOnAllJoysticks
        {
            get
            {
                // Flattens the stored states into one entry per pressed button per joystick,
                // building a new list under ThreadLock; for example, joystick A holding buttons 0
                // and 3 and joystick B holding 1 gives three entries.
                var result = new List<DirectInputJoystickButton>();

                lock (ThreadLock)
                {
                    foreach (var directInputJoystickState in _previousJoystickStates)
                    {
                        foreach (var button in directInputJoystickState.PressedButtons)
                        {
                            result.Add(new DirectInputJoystickButton(directInputJoystickState.JoystickId, directInputJoystickState.JoystickName, button));
                        }
                    }
                }

                return result;
            }
        }

        public bool IsButtonPressed(DirectInputJoystickButton button)
        {
            // List.Contains matches through DirectInputJoystickButton's Equals, and the snapshot
            // is rebuilt on every call.
            return AllPressedButtonsOnAllJoysticks.Contains(button);
        }

        protected override void NewWindowHandleDetected()
        {
            base.NewWindowHandleDetected();
            // TestForDevice only adds instances not yet in _joysticks; joysticks already tracked
            // keep the cooperative level they were acquired with.
            TestForDevice();
        }

        protected override void WindowFocusDetected()
        {
            base.WindowFocusDetected();

            // Every joystick is released and both lists are emptied, so TestForDevice re-creates
            // each present device against the current window handle; with no stored states, the
            // first refresh afterwards compares each joystick with itself and raises no events, so
            // changes made while focus moved are not reported.
            lock (ThreadLock)
            {
                foreach (var joystick in _joysticks)
                {
                    joystick.Unacquire();
                    joystick.Dispose();
                }

                _joysticks.Clear();
                _previousJoystickStates.Clear();
            }

            TestForDevice();
        }

        protected override void UsbDeviceAttachedDetected()
        {
            base.UsbDeviceAttachedDetected();
            // Blocks the notifying thread for 100 ms before enumerating attached devices.
            Thread.Sleep(100);
            TestForDevice();
        }

        protected override void UsbDeviceDetachedDetected()
        {
            base.UsbDeviceDetachedDetected();
            Thread.Sleep(100);

            // DevicePluggedOut edits both lists and expects its caller to hold ThreadLock.
            lock (ThreadLock)
            {
                DevicePluggedOut();
            }
        }

        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();

            lock (ThreadLock)
            {
                // Releases each joystick but leaves _joysticks populated.
                foreach (var joystick in _joysticks)
                {
                    joystick.Unacquire();
                    joystick.Dispose();
                }
            }
        }

        protected override void RefreshState()
        {
            lock (ThreadLock)
            {
                foreach (var joystick in _joysticks)
                {
                    var currentJoystickState = new JoystickState();
                    try
                    {
                        // A failed read releases the device if it is gone, or re-acquires it if it
                        // is still present; the remaining joysticks are skipped for this refresh
                        // because DevicePluggedOut may have changed _joysticks mid-enumeration.
                        joystick.GetCurrentState(ref currentJoystickState);
                    }
                    catch
                    {
                        DevicePluggedOut();
                        if (_joysticks.Contains(joystick))
                        {
                            // An Acquire failure is swallowed, the joystick stays tracked, and the
                            // next refresh tries to read it again.
                            try
                            {
                                joystick.Acquire();
                            }
                            catch (SharpDXException)
                            {
                            }
                        }
                        return;
                    }

                    // True when a stored state for this JoystickId already exists and must be
                    // swapped out after the comparison.
                    var previousStateAddedNow = false;

                    var directInputJoystickState = new DirectInputJoystickState(joystick.JoystickId, joystick.JoystickName, currentJoystickState);
                    // Matches by instance GUID, so a state from one joystick is never compared
                    // with another.
                    var previousJoystickState = _previousJoystickStates.FirstOrDefault(state => state.JoystickId == joystick.JoystickId);

                    if (previousJoystickState != null)
                    {
                        previousStateAddedNow = true;
                    }
                    else
                    {
                        // With no stored state, the current reading is its own baseline, so the
                        // first read of a joystick raises no events, even for buttons already
                        // held.
                        previousJoystickState = directInputJoystickState;
                    }

                    // Events are raised synchronously while ThreadLock is still held, so handlers
                    // run inside the lock.
                    ProcessButtons(directInputJoystickState, previousJoystickState);
                    ProcessPositionalEvents(directInputJoystickState, previousJoystickState);
                    ProcessPointOfViewControllerEvents(directInputJoystickState, previousJoystickState);
                    ProcessSliderEvents(directInputJoystickState, previousJoystickState);

                    if (previousStateAddedNow)
                    {
                        // Replacing the entry instead of only appending keeps one entry per
                        // JoystickId in _previousJoystickStates.
                        _previousJoystickStates.Remove(previousJoystickState);
                    }

                    _previousJoystickStates.Add(directInputJoystickState);
                }
            }
        }

        private void TestForDevice()
        {
            var newJoystickAcquired = false;

            lock (ThreadLock)
            {
                // Only instances whose InstanceGuid is not already tracked are opened; repeated
                // calls leave existing joysticks untouched.
                foreach (var device in FindPresentDevices())
                {
                    if (!_joysticks.Any(joystick => joystick.JoystickId == device.InstanceGuid))
                    {
                        var joystick = new JoystickEx(DirectInput, device);
                        // Unacquire comes before SetCooperativeLevel because DirectInput rejects
                        // cooperative-level changes on an acquired device; NonExclusive with
                        // Background keeps reads working while the window is not in the foreground
                        // and leaves the device available to other applications.
                        joystick.Unacquire();
                        joystick.SetCooperativeLevel(WindowHandleNotifier.CurrentWindowHandle, CooperativeLevel.NonExclusive | CooperativeLevel.Background);
                        joystick.Acquire();

                        this.LogInfo("Joystick acquired: " + device.InstanceName);

                        _joysticks.Add(joystick);
                        newJoystickAcquired = true;
                    }
                }
            }

            // Refresh is enabled outside the lock and only when something was added; this method
            // never disables it.
            if (newJoystickAcquired)
            {
                EnableRefresh();
            }
        }

        /// <summary>
        /// Disposes each tracked joystick whose InstanceGuid is missing from the current
        /// enumeration, and callers must hold ThreadLock. Removals are collected first and applied
        /// after the loop, because removing from _joysticks while enumerating it would make the
        /// List enumerator throw.
        /// </summary>
        private void DevicePluggedOut()
        {
            // GetDevices runs once here, but the Where filter is deferred, so each pass of the
            // inner loop below re-filters that same device list.
            var presentDevices = FindPresentDevices();
            var joysticksToRemove = new List<JoystickEx>();

            foreach (var joystickEx in _joysticks)
            {
                var foundDevice = false;

                foreach (var device in presentDevices)
                {
                    if (joystickEx.JoystickId == device.InstanceGuid)
                    {
                        foundDevice = true;
                        break;
                    }
                }

                if (!foundDevice)
                {
                    this.LogInfo("Joystick unplugged: " + joystickEx.JoystickName);

                    joystickEx.Unacquire();
                    joystickEx.Dispose();
                    joysticksToRemove.Add(joystickEx);
                }
            }

            if (joysticksToRemove.Count > 0)
            {
                // Any removal drops every stored state, not only those of the removed joysticks,
                // so each remaining joystick's next read becomes its own baseline and raises no
                // events.
                _previousJoystickStates.Clear();
            }

            foreach (var joystickToRemove in joysticksToRemove)
            {
                _joysticks.Remove(joystickToRemove);
            }

            // With no joysticks left, polling stops until TestForDevice adds one and calls
            // EnableRefresh.
            if (_joysticks.Count <= 0)
            {
                DisableRefresh();
            }
        }

        /// <summary>
        /// Starts from attached game-control devices, keeps only Joystick or Gamepad types, drops
        /// the product GUIDs in InvalidDeviceTypeProductGuids, and drops any device whose
        /// ProductGuid.GetData1() string equals, ignoring case, one of the strings XInputHelper
        /// returns.
        /// </summary>
        private IEnumerable<DeviceInstance> FindPresentDevices()
        {
            // Fetched once per call and reused by every evaluation of the deferred filter.
            var xInputDeviceGuids = XInputHelper.GetAllXInputDeviceGuids();
            return DirectInput
                .GetDevices(DeviceClass.GameControl, DeviceEnumerationFlags.AttachedOnly)
                .Where(directInputDevice =>
                    ValidDeviceTypes.Contains(directInputDevice.Type) &&
                    !InvalidDeviceTypeProductGuids.Contains(directInputDevice.ProductGuid) &&
                    !xInputDeviceGuids.Contains(directInputDevice.ProductGuid.GetData1(), StringComparer.OrdinalIgnoreCase)
                    );
        }

        /// <summary>
        /// Takes the set difference in both directions: previous {1, 2} and current {2, 5} raise
        /// ButtonDown for 5 and ButtonUp for 1, while button 2 raises nothing.
        /// </summary>
        private void ProcessButtons(DirectInputJoystickState currentJoystickState, DirectInputJoystickState previousJoystickState)
        {
            foreach (var pressedButtonIndex in currentJoystickState.PressedButtons)
            {
                if (!previousJoystickState.PressedButtons.Contains(pressedButtonIndex))
                {
                    ButtonDown(this, new JoystickButtonEventArgs(new DirectInputJoystickButton(currentJoystickState.JoystickId, currentJoystickState.JoystickName, pressedButtonIndex)));
                }
            }

            foreach (var pressedButtonIndex in previousJoystickState.PressedButtons)
            {
                if (!currentJoystickState.PressedButtons.Contains(pressedButtonIndex))
                {
                    // The release event takes its id and name from the current state; both states
                    // here carry the same JoystickId.
                    ButtonUp(this, new JoystickButtonEventArgs(new DirectInputJoystickButton(currentJoystickState.JoystickId, currentJoystickState.JoystickName, pressedButtonIndex)));
                }
            }
        }

        /// <summary>
        /// Each vector is compared with its type's inequality operator, which is an exact
        /// comparison, and each vector that differs raises its own event carrying the new
        /// normalized value.
        /// </summary>
        private void ProcessPositionalEvents(DirectInputJoystickState currentJoystickState, DirectInputJoystickState previousJoystickState)
        {
            if (currentJoystickState.PositionNormalized != previousJoystickState.PositionNormalized)
            {
                PositionChanged(this, new JoystickVector3EventArgs(currentJoystickState.JoystickId, currentJoystickState.PositionNormalized));
            }

            if (currentJoystickState.RotationalPositionNormalized != previousJoystickState.RotationalPositionNormalized)
            {
                RotationalPositionChanged(this, new JoystickVector3EventArgs(currentJoystickState.JoystickId, currentJoystickState.RotationalPositionNormalized));
            }

            if (currentJoystickState.VelocityNormalized != previousJoystickState.VelocityNormalized)
            {
                VelocityChanged(this, new JoystickVector3EventArgs(currentJoystickState.JoystickId, currentJoystickState.VelocityNormalized));
            }

            if (currentJoystickState.AngularVelocityNormalized != previousJoystickState.AngularVelocityNormalized)
            {
                AngularVelocityChanged(this, new JoystickVector3EventArgs(currentJoystickState.JoystickId, currentJoystickState.AngularVelocityNormalized));
            }

            if (currentJoystickState.AccelerationNormalized != previousJoystickState.AccelerationNormalized)
            {
                AccelerationChanged(this, new JoystickVector3EventArgs(currentJoystickState.JoystickId, currentJoystickState.AccelerationNormalized));
            }

            if (currentJoystickState.AngularAccelerationNormalized != previousJoystickState.AngularAccelerationNormalized)
            {
                AngularAccelerationChanged(this, new JoystickVector3EventArgs(currentJoystickState.JoystickId, currentJoystickState.AngularAccelerationNormalized));
            }

            if (currentJoystickState.ForceNormalized != previousJoystickState.ForceNormalized)
            {
                ForceChanged(this, new JoystickVector3EventArgs(currentJoystickState.JoystickId, currentJoystickState.ForceNormalized));
            }

            if (currentJoystickState.TorqueNormalized != previousJoystickState.TorqueNormalized)
            {
                TorqueChanged(this, new JoystickVector3EventArgs(currentJoystickState.JoystickId, currentJoystickState.TorqueNormalized));
            }
        }

        /// <summary>
        /// The four point-of-view controllers are compared independently, and only those whose
        /// value changed raise an event.
        /// </summary>
        private void ProcessPointOfViewControllerEvents(DirectInputJoystickState currentJoystickState, DirectInputJoystickState previousJoystickState)
        {
            if (currentJoystickState.PointOfViewController0 != previousJoystickState.PointOfViewController0)
            {
                PointOfViewController0Changed(this, new JoystickPointOfViewControllerEventArgs(currentJoystickState.JoystickId, currentJoystickState.PointOfViewController0));
            }

            if (currentJoystickState.PointOfViewController1 != previousJoystickState.PointOfViewController1)
            {
                PointOfViewController1Changed(this, new JoystickPointOfViewControllerEventArgs(currentJoystickState.JoystickId, currentJoystickState.PointOfViewController1));
            }

            if (currentJoystickState.PointOfViewController2 != previousJoystickState.PointOfViewController2)
            {
                PointOfViewController2Changed(this, new JoystickPointOfViewControllerEventArgs(currentJoystickState.JoystickId, currentJoystickState.PointOfViewController2));
            }

            if (currentJoystickState.PointOfViewController3 != previousJoystickState.PointOfViewController3)
            {
                PointOfViewController3Changed(this, new JoystickPointOfViewControllerEventArgs(currentJoystickState.JoystickId, currentJoystickState.PointOfViewController3));
            }
        }

        /// <summary>
        /// float.Epsilon is the smallest positive float, so this threshold raises an event for any
        /// nonzero difference, such as 0.5 to 0.5000001; it does not act as a dead zone.
        /// </summary>
        private void ProcessSliderEvents(DirectInputJoystickState currentJoystickState, DirectInputJoystickState previousJoystickState)
        {
            if (Math.Abs(currentJoystickState.Slider0Normalized - previousJoystickState.Slider0Normalized) > float.Epsilon)
            {
                Slider0Changed(this, new JoystickSliderEventArgs(currentJoystickState.JoystickId, currentJoystickState.Slider0Normalized));
            }

            if (Math.Abs(currentJoystickState.Slider1Normalized - previousJoystickState.Slider1Normalized) > float.Epsilon)
            {
                Slider1Changed(this, new JoystickSliderEventArgs(currentJoystickState.JoystickId, currentJoystickState.Slider1Normalized));
            }

            if (Math.Abs(currentJoystickState.VelocitySlider0Normalized - previousJoystickState.VelocitySlider0Normalized) > float.Epsilon)
            {
                VelocitySlider0Changed(this, new JoystickSliderEventArgs(currentJoystickState.JoystickId, currentJoystickState.VelocitySlider0Normalized));
            }

            if (Math.Abs(currentJoystickState.VelocitySlider1Normalized - previousJoystickState.VelocitySlider1Normalized) > float.Epsilon)
            {
                VelocitySlider1Changed(this, new JoystickSliderEventArgs(currentJoystickState.JoystickId, currentJoystickState.VelocitySlider1Normalized));
            }

            if (Math.Abs(currentJoystickState.AccelerationSlider0Normalized - previousJoystickState.AccelerationSlider0Normalized) > float.Epsilon)
            {
                AccelerationSlider0Changed(this, new JoystickSliderEventArgs(currentJoystickState.JoystickId, currentJoystickState.AccelerationSlider0Normalized));
            }

            if (Math.Abs(currentJoystickState.AccelerationSlider1Normalized - previousJoystickState.AccelerationSlider1Normalized) > float.Epsilon)
            {
                AccelerationSlider1Changed(this, new JoystickSliderEventArgs(currentJoystickState.JoystickId, currentJoystickState.AccelerationSlider1Normalized));
            }

            if (Math.Abs(currentJoystickState.ForceSlider0Normalized - previousJoystickState.ForceSlider0Normalized) > float.Epsilon)
            {
                ForceSlider0Changed(this, new JoystickSliderEventArgs(currentJoystickState.JoystickId, currentJoystickState.ForceSlider0Normalized));
            }

            if (Math.Abs(currentJoystickState.ForceSlider1Normalized - previousJoystickState.ForceSlider1Normalized) > float.Epsilon)
            {
                ForceSlider1Changed(this, new JoystickSliderEventArgs(currentJoystickState.JoystickId, currentJoystickState.ForceSlider1Normalized));
            }
        }

        /// <summary>
        /// A Joystick that keeps the DirectInput instance GUID and name it was opened with, so
        /// tracked devices can be matched against later enumerations and stored states.
        /// </summary>
        private class JoystickEx : Joystick
        {
            public Guid JoystickId { get; private set; }

            public string JoystickName { get; private set; }

            public JoystickEx(DirectInput directInput, DeviceInstance instance)
                : base(directInput, instance.InstanceGuid)
            {
                JoystickId = instance.InstanceGuid;
                JoystickName = instance.InstanceName;
            }
        }
    }
}
