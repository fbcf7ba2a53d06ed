/*
 * Finds DirectInput game controllers of the joystick or first-person type that are not XInput
 * devices, keeps each one acquired, and turns changes between successive reads into typed events.
 * The constructor subscribes to window and USB notifications and starts a first acquisition in the
 * background; acquisition adds devices not yet held and calls EnableRefresh once at least one was
 * added. RefreshState reads every held device, compares the reading with that device's last stored
 * snapshot and raises events for the differences. Detach notifications and failed reads lead to a
 * release pass that disposes devices no longer enumerated and calls DisableRefresh when none
 * remain. The device list, the snapshots and the DirectInput calls are all guarded by the
 * manager's DirectInputLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.Gaming.Common.Net.Extensions;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Infrastructure.Input.Events;
using Tobii.GameHub.Infrastructure.Input.Notification;

using SharpDX.DirectInput;

namespace Tobii.GameHub.Infrastructure.Input
{
    /// <summary>
    /// DirectInput joystick device.
    /// </summary>
    public class DirectInputJoystick : DirectInputDevice, IJoystick
    {
        /// <summary>
        /// Supplies DirectInputLock, the single lock taken around every read or write of the two
        /// lists below and around device enumeration.
        /// </summary>
        private readonly DirectInputManager _directInputManager;
        /// <summary>
        /// Supplies the window handle passed to SetCooperativeLevel for every device acquired.
        /// </summary>
        private readonly IWindowHandleNotifier _windowHandleNotifier;

        /// <summary>
        /// Acquired devices, at most one per InstanceGuid, because acquisition skips any device
        /// whose ID is already here.
        /// </summary>
        private readonly List<JoystickEx> _joysticks;
        /// <summary>
        /// Last read per joystick, at most one per JoystickId since RefreshState removes the old
        /// entry before adding the new one. It is cleared on focus changes and whenever a device is
        /// removed, so the next read of each remaining joystick counts as a first sighting and
        /// raises no events.
        /// </summary>
        private readonly List<DirectInputJoystickState> _previousJoystickStates;

        /// <summary>
        /// Every event starts with an empty delegate, so the Process methods can invoke them
        /// directly even when nobody has subscribed.
        /// </summary>
        public event EventHandler<JoystickButtonEventArgs> ButtonDown = delegate { };
        public event EventHandler<JoystickButtonEventArgs> ButtonUp = delegate { };
        public event EventHandler<JoystickVector3EventArgs> PositionChanged = delegate { };
        public event EventHandler<JoystickVector3EventArgs> RotationalPositionChanged = delegate { };
        public event EventHandler<JoystickVector3EventArgs> VelocityChanged = delegate { };
        public event EventHandler<JoystickVector3EventArgs> AngularVelocityChanged = delegate { };
        public event EventHandler<JoystickVector3EventArgs> AccelerationChanged = delegate { };
        public event EventHandler<JoystickVector3EventArgs> AngularAccelerationChanged = delegate { };
        public event EventHandler<JoystickVector3EventArgs> ForceChanged = delegate { };
        public event EventHandler<JoystickVector3EventArgs> TorqueChanged = delegate { };
        public event EventHandler<JoystickPointOfViewControllerEventArgs> PointOfViewController0Changed = delegate { };
        public event EventHandler<JoystickPointOfViewControllerEventArgs> PointOfViewController1Changed = delegate { };
        public event EventHandler<JoystickPointOfViewControllerEventArgs> PointOfViewController2Changed = delegate { };
        public event EventHandler<JoystickPointOfViewControllerEventArgs> PointOfViewController3Changed = delegate { };
        public event EventHandler<JoystickSliderEventArgs> Slider0Changed = delegate { };
        public event EventHandler<JoystickSliderEventArgs> Slider1Changed = delegate { };
        public event EventHandler<JoystickSliderEventArgs> VelocitySlider0Changed = delegate { };
        public event EventHandler<JoystickSliderEventArgs> VelocitySlider1Changed = delegate { };
        public event EventHandler<JoystickSliderEventArgs> AccelerationSlider0Changed = delegate { };
        public event EventHandler<JoystickSliderEventArgs> AccelerationSlider1Changed = delegate { };
        public event EventHandler<JoystickSliderEventArgs> ForceSlider0Changed = delegate { };
        public event EventHandler<JoystickSliderEventArgs> ForceSlider1Changed = delegate { };

        /// <summary>
        /// Only these device types pass the filter in FindNonVjoyJoystickDevicesAsync; other
        /// GameControl devices are ignored.
        /// </summary>
        private static readonly ICollection<DeviceType> ValidDeviceTypes = new[]
        {
            DeviceType.Joystick,
            DeviceType.FirstPerson
        };

        public DirectInputJoystick(
            DirectInput directInput,
            DirectInputManager directInputManager,
            IEventNotificationAggregator notifications,
            IWindowHandleNotifier windowHandleNotifier, 
            ILogger logger
            ) : base(directInput, notifications, logger)
        {
            _directInputManager = directInputManager;
            _windowHandleNotifier = windowHandleNotifier;

            _joysticks = new List<JoystickEx>();
            _previousJoystickStates = new List<DirectInputJoystickState>();

            // These four handlers are the ones DisposeManagedResources removes again, so any
            // handler added here must also be removed there.
            notifications.NewWindowHandleDetected.Add(NewWindowHandleDetectedAsync);
            notifications.WindowFocusDetected.Add(WindowFocusDetectedAsync);
            notifications.UsbDeviceAttached.Add(UsbDeviceAttachedDetectedAsync);
            notifications.UsbDeviceDetached.Add(UsbDeviceDetachedDetectedAsync);

            // Not awaited, so the constructor returns before any device is acquired, and the
            // pressed-button list stays empty until a first read.
            Task.Run(AcquireAvailableJoysticksAsync);
        }

        /// <summary>
        /// Built from the stored snapshots rather than a live read, and a new list each call. For
        /// example, joystick A holding buttons 0 and 3 and joystick B holding 1 yields three
        /// entries, each tagged with its joystick's ID and name.
        /// </summary>
        public List<JoystickButton> AllPressedButtonsOnAllJoysticks
        {
            get
            {
                var buttons = new List<JoystickButton>();

                lock (_directInputManager.DirectInputLock)
                {
                    foreach (var state in _previousJoystickStates)
                    {
                        foreach (var button in state.PressedButtons)
                        {
                            buttons.Add(new JoystickButton(state.JoystickId, state.JoystickName, button));
                        }
                    }
                }

                return buttons;
            }
        }

        /// <summary>
        /// Builds the full list under the lock on every call, then matches with JoystickButton's
        /// equality against it.
        /// </summary>
        public bool IsButtonPressed(JoystickButton button)
        {
            return AllPressedButtonsOnAllJoysticks.Contains(button);
        }

        /// <summary>
        /// Unsubscribes first so no notification can start a new acquisition while devices are
        /// being disposed; the devices are then unacquired and disposed under the lock.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            Notifications.NewWindowHandleDetected.Remove(NewWindowHandleDetectedAsync);
            Notifications.WindowFocusDetected.Remove(WindowFocusDetectedAsync);
            Notifications.UsbDeviceAttached.Remove(UsbDeviceAttachedDetectedAsync);
            Notifications.UsbDeviceDetached.Remove(UsbDeviceDetachedDetectedAsync);

            base.DisposeManagedResources();

            lock (_directInputManager.DirectInputLock)
            {
                foreach (var joystick in _joysticks)
                {
                    joystick.Unacquire();
                    joystick.Dispose();
                }
            }
        }

        /// <summary>
        /// A failed read on any joystick starts a release pass without awaiting it, since await is
        /// not allowed inside a lock, and returns at once, so joysticks later in the list are
        /// skipped for this pass.
        /// </summary>
        protected override void RefreshState()
        {
            lock (_directInputManager.DirectInputLock)
            {
                foreach (var joystick in _joysticks)
                {
                    var deviceState = new SharpDX.DirectInput.JoystickState();
                    try
                    {
                        joystick.GetCurrentState(ref deviceState);
                    }
                    catch
                    {
                        ReleaseUnavailableJoysticksAsync().Forget();
                        return;
                    }

                    var currentState = new DirectInputJoystickState(joystick.JoystickId, joystick.JoystickName, deviceState);

                    // On a first sighting the current read serves as its own previous state, so
                    // initial values, including buttons already held, raise no events.
                    var previousState = _previousJoystickStates.FirstOrDefault(state => state.JoystickId == joystick.JoystickId);
                    if (previousState != null)
                    {
                        _previousJoystickStates.Remove(previousState);
                    }
                    else
                    {
                        previousState = currentState;
                    }

                    // The snapshot is replaced before events are raised, so handlers that read
                    // AllPressedButtonsOnAllJoysticks already see the new state.
                    _previousJoystickStates.Add(currentState);

                    // Events are raised in this order per joystick: buttons, then vector values,
                    // then point-of-view controllers, then sliders.
                    ProcessButtons(currentState, previousState);
                    ProcessPositionalEvents(currentState, previousState);
                    ProcessPointOfViewControllerEvents(currentState, previousState);
                    ProcessSliderEvents(currentState, previousState);
                }
            }
        }

        /// <summary>
        /// Only devices not yet held are acquired; devices already held keep the cooperative level
        /// set with the earlier window handle.
        /// </summary>
        private Task NewWindowHandleDetectedAsync()
        {
            return AcquireAvailableJoysticksAsync();
        }

        /// <summary>
        /// Drops every device and snapshot, then acquires all available ones again, so each gets
        /// its cooperative level set with the current window handle.
        /// </summary>
        private Task WindowFocusDetectedAsync()
        {
            lock (_directInputManager.DirectInputLock)
            {
                foreach (var joystick in _joysticks)
                {
                    joystick.Unacquire();
                    joystick.Dispose();
                }

                _joysticks.Clear();
                _previousJoystickStates.Clear();
            }

            return AcquireAvailableJoysticksAsync();
        }

        /// <summary>
        /// Waits briefly and then runs the same acquisition pass as the other handlers, which adds
        /// only devices not already held.
        /// </summary>
        private async Task UsbDeviceAttachedDetectedAsync()
        {
            await Task.Delay(100); // Give an arbitrary amount of time to allow the joystick drivers to install/initialize
            await AcquireAvailableJoysticksAsync();
        }

        /// <summary>
        /// Waits briefly and then runs a release pass, which compares the held devices against a
        /// fresh enumeration.
        /// </summary>
        private async Task UsbDeviceDetachedDetectedAsync()
        {
            await Task.Delay(100); // Give an arbitrary amount of time to allow the joystick drivers to uninstall/unload
            await ReleaseUnavailableJoysticksAsync();
        }

        /// <summary>
        /// Enumeration awaits XInput lookup outside the lock; the lock is then taken once per
        /// device, so a concurrent pass may interleave between devices, while the ID check inside
        /// the lock stops the same device from being added twice.
        /// </summary>
        private async Task AcquireAvailableJoysticksAsync()
        {
            var insertCount = 0;

            var allJoysticks = await FindNonVjoyJoystickDevicesAsync();

            foreach (var device in allJoysticks)
            {
                lock (_directInputManager.DirectInputLock)
                {
                    if (_joysticks.Any(joystick => joystick.JoystickId == device.InstanceGuid))
                    {
                        continue; // Not a new joystick, keep going
                    }

                    var joystick = new JoystickEx(DirectInput, device);
                    joystick.Unacquire(); // Release any joystick that was acquired by us previously due to some weird action by the driver
                    // Background lets reads continue while the window is not in the foreground,
                    // and NonExclusive lets other applications read the same device.
                    joystick.SetCooperativeLevel(_windowHandleNotifier.CurrentWindowHandle, CooperativeLevel.Background | CooperativeLevel.NonExclusive);
                    joystick.Acquire();

                    _joysticks.Add(joystick);

                    insertCount++;
                    Logger.Write(LogEntrySeverity.Info, "Joystick acquired: " + device.InstanceName);
                }
            }

            // Refresh is enabled only when this pass added a device; a pass that finds nothing new
            // leaves the refresh setting as it was.
            if (insertCount > 0)
            {
                EnableRefresh();
            }
        }

        /// <summary>
        /// Devices are collected first and removed from _joysticks afterwards, because the list
        /// cannot be changed while it is being enumerated.
        /// </summary>
        private async Task ReleaseUnavailableJoysticksAsync()
        {
            var allJoysticks = await FindNonVjoyJoystickDevicesAsync();

            lock (_directInputManager.DirectInputLock)
            {
                var removeList = new List<JoystickEx>();

                // Figure out which joysticks are gone from the list of joystick devices and put their IDs in removeList
                foreach (var joystick in _joysticks)
                {
                    var found = false;

                    foreach (var device in allJoysticks)
                    {
                        if (joystick.JoystickId == device.InstanceGuid)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        Logger.Write(LogEntrySeverity.Info, "Joystick unplugged: " + joystick.JoystickName);
                        joystick.Unacquire();
                        joystick.Dispose();
                        removeList.Add(joystick);
                    }
                }

                // Clearing every snapshot, not just the removed ones, drops stale pressed buttons
                // of unplugged devices from AllPressedButtonsOnAllJoysticks; the remaining
                // joysticks then raise no events on their next read.
                if (removeList.Count > 0)
                {
                    _previousJoystickStates.Clear();
                }

                foreach (var joystick in removeList)
                {
                    _joysticks.Remove(joystick);
                }

                // With no joysticks left there is nothing to read, so refresh is turned off until
                // acquisition adds one again.
                if (!_joysticks.Any())
                {
                    DisableRefresh();
                }
            }
        }

        /// <summary>
        /// The first eight characters of each device's ProductGuid string are matched
        /// case-insensitively against the strings from XInputHelper; a match excludes the device.
        /// ToList runs the enumeration and the filter while the lock is still held.
        /// </summary>
        private async Task<ICollection<DeviceInstance>> FindNonVjoyJoystickDevicesAsync()
        {
            // Enumerate XInput devices
            var xInputDeviceGuids = await XInputHelper.GetAllXInputDeviceGuidsAsync();

            lock (_directInputManager.DirectInputLock)
            {
                // Use direct input to enumerate devices and exclude XInput devices as they should have been enumerated as gamepad devices
                return DirectInput.GetDevices(DeviceClass.GameControl, DeviceEnumerationFlags.AttachedOnly)
                                  .Where(directInputDevice => ValidDeviceTypes.Contains(directInputDevice.Type) && !xInputDeviceGuids.Contains(directInputDevice.ProductGuid.ToString().Substring(0, 8), StringComparer.OrdinalIgnoreCase))
                                  .ToList();
            }
        }

        /// <summary>
        /// Two set differences on button indices. For example, previous {1, 2} and current {2, 5}
        /// raise ButtonDown for 5 and ButtonUp for 1, while 2 raises nothing. Both use the current
        /// state's ID and name, which match the previous state's since snapshots are looked up by
        /// ID.
        /// </summary>
        private void ProcessButtons(DirectInputJoystickState currentJoystickState, DirectInputJoystickState previousJoystickState)
        {
            foreach (var buttonIndex in currentJoystickState.PressedButtons)
            {
                if (!previousJoystickState.PressedButtons.Contains(buttonIndex))
                {
                    ButtonDown(this, new JoystickButtonEventArgs(new JoystickButton(currentJoystickState.JoystickId, currentJoystickState.JoystickName, buttonIndex)));
                }
            }

            foreach (var buttonIndex in previousJoystickState.PressedButtons)
            {
                if (!currentJoystickState.PressedButtons.Contains(buttonIndex))
                {
                    ButtonUp(this, new JoystickButtonEventArgs(new JoystickButton(currentJoystickState.JoystickId, currentJoystickState.JoystickName, buttonIndex)));
                }
            }
        }

        /// <summary>
        /// Each vector is compared with its type's inequality operator, with no tolerance, so a
        /// change in any single component raises the event with the whole new vector.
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
        /// Point-of-view values are compared exactly, and each controller has its own event.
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
        /// float.Epsilon is the smallest positive float, so this fires on any nonzero difference.
        /// For example, 0.5 against 0.5 gives 0, which is not greater, so no event is raised.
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
        /// Device wrapper that keeps the instance ID used for matching across enumerations and a
        /// display name for logs and events.
        /// </summary>
        private class JoystickEx : Joystick
        {
            public Guid JoystickId { get; private set; }
            public string JoystickName { get; private set; }

            public JoystickEx(DirectInput directInput, DeviceInstance instance) : base(directInput, instance.InstanceGuid)
            {
                JoystickId = instance.InstanceGuid;
                // \p{C} covers every Unicode "other" category, control characters included, so for
                // example a name ending in two \0 characters is stored without them.
                JoystickName = Regex.Replace(instance.InstanceName, @"\p{C}+", string.Empty); // Some devices have characters we don't want like \0
            }
        }
    }
}
