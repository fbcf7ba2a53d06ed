/*
 * Registers infrastructure components in an Autofac container: usage statistics, process
 * monitoring, tracker integration, registry keys, and input devices with their hotkeys. Most are
 * single instances exposed through their implemented interfaces, so every consumer of those
 * interfaces shares one object. Load registers the core services and then calls LoadInput for the
 * input side. Hotkey types get a new instance per resolve and are also keyed by an activator type,
 * which the registered hotkey factory uses to pick the implementation for given settings.
 */
using Autofac;
using SharpDX.DirectInput;
using Tobii.GameHub.Core.Registry;
using Tobii.GameHub.Infrastructure.Input;
using Tobii.GameHub.Infrastructure.Input.Hotkeys;
using Tobii.GameHub.Infrastructure.Input.Notification;
using Tobii.GameHub.Infrastructure.Process;
using Tobii.GameHub.Infrastructure.Registry;
using Tobii.GameHub.Infrastructure.Statistics;
using Tobii.GameHub.Infrastructure.Tobii;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Infrastructure
{
  public class AutofacModule : Module
  {
    protected override void Load(ContainerBuilder containerBuilder)
    {
      containerBuilder.RegisterType<GameHubUsageStatistics>().AsImplementedInterfaces().SingleInstance();
      containerBuilder.RegisterType<StatisticsRecorder>().AsImplementedInterfaces().SingleInstance();

      containerBuilder.RegisterType<ProcessMonitor>().AsImplementedInterfaces().SingleInstance();
      // Without SingleInstance, Autofac's default lifetime applies, so each resolve creates a new
      // instance.
      containerBuilder.RegisterType<GetRunningProcess>().AsImplementedInterfaces();

      containerBuilder.RegisterType<TobiiGameIntegrationApi>().AsImplementedInterfaces().SingleInstance();
      containerBuilder.RegisterType<TobiiTracker>().AsImplementedInterfaces().SingleInstance();
      containerBuilder.RegisterType<TuningValueRepository>().AsImplementedInterfaces().SingleInstance();
      containerBuilder.RegisterType<TobiiTrackerThread>().AsImplementedInterfaces().SingleInstance();
      // AsSelf alongside AsImplementedInterfaces lets callers ask for the concrete class or its
      // interfaces and still get the same shared instance.
      containerBuilder.RegisterType<TobiiTrackerExtendedViewHid>().AsImplementedInterfaces().AsSelf().SingleInstance();

      containerBuilder.RegisterType<ApplicationUninstallRegistry>().AsImplementedInterfaces().SingleInstance();
      // These registry keys are exposed only under the named interface, not under every interface
      // they implement.
      containerBuilder.RegisterType<GameHubAutostartRegistryKey>().As<IAutostartRegistryKey>().SingleInstance();
      containerBuilder.RegisterType<GameHubRegistryKey>().As<IGameHubRegistryKey>().SingleInstance();
      containerBuilder.RegisterType<TobiiConfigurationToolRegistryKey>().As<ITobiiConfigurationToolRegistryKey>().SingleInstance();

      LoadInput(containerBuilder);
    }

    private void LoadInput(ContainerBuilder containerBuilder)
    {
      containerBuilder.RegisterType<DirectInput>().AsSelf().SingleInstance();
      containerBuilder.RegisterType<DirectInputManager>().AsSelf().SingleInstance();
      containerBuilder.RegisterType<DirectInputNotifications>().As<IEventNotificationAggregator>().SingleInstance();

      containerBuilder.RegisterType<DirectInputKeyboard>().AsSelf().AsImplementedInterfaces().SingleInstance();
      containerBuilder.RegisterType<DirectInputMouse>().AsSelf().AsImplementedInterfaces().SingleInstance();
      containerBuilder.RegisterType<XInputController>().AsSelf().AsImplementedInterfaces().SingleInstance();
      containerBuilder.RegisterType<XInputControllerDeviceCreator>().AsSelf().AsImplementedInterfaces().SingleInstance();
      containerBuilder.RegisterType<DirectInputJoystick>().AsSelf().AsImplementedInterfaces().SingleInstance();
      containerBuilder.RegisterType<InputDeviceRefreshThread>().AsSelf().AsImplementedInterfaces().SingleInstance();

      containerBuilder.RegisterType<WindowProcedureListener>().AsSelf().AsImplementedInterfaces().SingleInstance();

      // These hotkey registrations are not single instances, so each resolve yields a separate
      // hotkey object.
      containerBuilder.RegisterType<HotkeyModifierValidator>().AsSelf().AsImplementedInterfaces();
      containerBuilder.RegisterType<KeyboardHotkey>().AsSelf().AsImplementedInterfaces();
      containerBuilder.RegisterType<MouseHotkey>().AsSelf().AsImplementedInterfaces();
      containerBuilder.RegisterType<XInputControllerHotkey>().AsSelf().AsImplementedInterfaces();
      containerBuilder.RegisterType<JoystickHotkey>().AsSelf().AsImplementedInterfaces();

      // The same types are registered again under a key equal to an activator type, so they can be
      // looked up by the runtime type of HotkeySettings.Activator.
      containerBuilder.RegisterType<KeyboardHotkey>().AsSelf().Keyed<global::Tobii.GameHub.Next.Infrastructure.Input.IHotkey>(typeof(HotkeyComponent.Keyboard));
      containerBuilder.RegisterType<MouseHotkey>().AsSelf().Keyed<global::Tobii.GameHub.Next.Infrastructure.Input.IHotkey>(typeof(HotkeyComponent.Mouse));
      containerBuilder.RegisterType<XInputControllerHotkey>().AsSelf().Keyed<global::Tobii.GameHub.Next.Infrastructure.Input.IHotkey>(typeof(HotkeyComponent.XInputController));
      containerBuilder.RegisterType<JoystickHotkey>().AsSelf().Keyed<global::Tobii.GameHub.Next.Infrastructure.Input.IHotkey>(typeof(HotkeyComponent.Joystick));
      containerBuilder.Register(c =>
      {
        // The context c is only valid during this resolve, so a lasting IComponentContext is
        // resolved for the factory delegate to use later.
        var context = c.Resolve<IComponentContext>();
        return new HotkeyFactory(settings =>
        {
          // The lookup uses the runtime type of the activator: a HotkeyComponent.Keyboard
          // activator resolves KeyboardHotkey, and a null activator throws here.
          var activatorType = settings.Activator.GetType();
          // The TypedParameter hands these settings to the hotkey constructor's HotkeySettings
          // parameter; an activator type with no keyed registration makes Autofac throw.
          return context.ResolveKeyed<global::Tobii.GameHub.Next.Infrastructure.Input.IHotkey>(activatorType, new TypedParameter(typeof(HotkeySettings), settings));
        });
      }).As<global::Tobii.GameHub.Next.Infrastructure.Input.IHotkeyFactory>();
      containerBuilder.RegisterType<HotkeySpawner>().As<IHotkeySpawner>().SingleInstance();
      containerBuilder.RegisterType<HotkeyRelay>().As<IHotkeyRelay>().SingleInstance();
    }
  }
}
