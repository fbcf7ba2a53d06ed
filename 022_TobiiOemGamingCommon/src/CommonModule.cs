/*
 * Autofac module that registers this library's input, statistics, hotkey, process-watching and
 * UI-pausing services. Registrations marked SingleInstance give one shared object per container,
 * and the rest are created anew on every resolve. Types registered only AsImplementedInterfaces
 * can be resolved through their interfaces but not by their class.
 */
using Autofac;
using SharpDX.DirectInput;
using Tobii.Oem.Gaming.Common.Input;
using Tobii.Oem.Gaming.Common.Input.Hotkeys;
using Tobii.Oem.Gaming.Common.Input.Notification;
using Tobii.Oem.Gaming.Common.Statistics;
using Tobii.Statistics.Client.Engine;

namespace Tobii.Oem.Gaming.Common
{
    public class CommonModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Configuration>().AsSelf();

            // One DirectInput object per container; the device wrappers and refresh thread below
            // are single instances as well.
            builder.RegisterType<DirectInput>().AsSelf().SingleInstance();
            builder.RegisterType<DirectInputKeyboard>().AsSelf().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<DirectInputMouse>().AsSelf().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<DirectInputXInputController>().AsSelf().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<DirectInputJoystick>().AsSelf().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<DirectInputDeviceRefreshThread>().AsSelf().AsImplementedInterfaces().SingleInstance();
            
            builder.RegisterType<UsageStatisticsRecorder>().AsImplementedInterfaces().SingleInstance();

            builder.RegisterType<WindowProcedureListener>().AsSelf().AsImplementedInterfaces().SingleInstance();

            // The hotkey types are per resolve, so each request gets its own hotkey object, while
            // HotkeySpawner is shared.
            builder.RegisterType<HotkeyModifierValidator>().AsSelf().AsImplementedInterfaces();
            builder.RegisterType<KeyboardHotkey>().AsSelf().AsImplementedInterfaces();
            builder.RegisterType<MouseHotkey>().AsSelf().AsImplementedInterfaces();
            builder.RegisterType<XInputControllerHotkey>().AsSelf().AsImplementedInterfaces();
            builder.RegisterType<JoystickHotkey>().AsSelf().AsImplementedInterfaces();
            builder.RegisterType<UnassignedHotkey>().AsSelf().AsImplementedInterfaces();
            builder.RegisterType<HotkeySpawner>().AsImplementedInterfaces().SingleInstance();

            builder.RegisterType<SettingsToMasterTypeFactory>().AsSelf();
            
            // ProcessMonitor's constructor does not start its loop, so whoever resolves it must
            // call Start.
            builder.RegisterType<ProcessMonitor>().AsImplementedInterfaces().SingleInstance();

            builder.RegisterType<UIPauser>().AsImplementedInterfaces().SingleInstance();
        }
    }
}
