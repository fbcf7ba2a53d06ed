/*
 * Presents the zoom and interact hotkeys held in the Keyboard entry of the shared plugin settings
 * as a feature. It converts between the stored integer Unity key codes and HotkeySettings objects
 * for keyboard, mouse, XInput controller or unassigned bindings. The factory calls Add for each
 * hotkey id it meets, which writes the key and records which properties should be shown. Every
 * write copies the Keyboard entry, changes it, writes it back and raises Committed, with
 * HotkeySettingsExtensions doing the reverse conversion for the setters.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using SharpDX.DirectInput;
using Tobii.Oem.Gaming.Common.Input;
using Tobii.Oem.Gaming.Common.Input.Hotkeys;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity;
using UnityEngine;

namespace Tobii.Oem.Gaming.GameHub.Domain.Features
{
    public class KeyboardMappingFeature : UnityFeatureBase
    {
        private const string FeatureName = "Center at gaze";
        /// <summary>
        /// Names of hotkey properties added through Add, in call order; callers read them through
        /// VisibleSettings.
        /// </summary>
        private readonly IList<string> _visibleProperties;

        public KeyboardMappingFeature(GamePluginSettings settings) : base("Center at gaze", settings)
        {
            _visibleProperties = new List<string>();
        }

        public override event Action Committed;

        /// <summary>
        /// Each read builds a new HotkeySettings from the stored code, so changing the returned
        /// object does not change the settings; assign the property instead.
        /// </summary>
        public HotkeySettings Zoom {
            get
            {
                return FromUntiyKeyCode(Settings.Keyboard.ZoomKey);
            }
            // A null value is stored as -1 and an unassigned one as 0; both read back as
            // UnassignedHotkeySettings.
            set
            {
                var keyboard = Settings.Keyboard;
                keyboard.ZoomKey = value.ToUnityKeyCode();
                Settings.Keyboard = keyboard;
                Committed?.Invoke();
            }
        }

        public HotkeySettings Interact
        {
            get
            {
                return FromUntiyKeyCode(Settings.Keyboard.InteractKey);
            }
            set
            {
                var keyboard = Settings.Keyboard;
                keyboard.InteractKey = value.ToUnityKeyCode();
                Settings.Keyboard = keyboard;
                Committed?.Invoke();
            }
        }

        public override bool IsEnabled => Settings.Keyboard.Enabled;

        public IEnumerable<string> VisibleSettings => _visibleProperties;

        public override void Enable()
        {
            var keyboard = Settings.Keyboard;
            keyboard.Enabled = true;
            Settings.Keyboard = keyboard;
            Committed?.Invoke();
        }

        public override void Disable()
        {
            var keyboard = Settings.Keyboard;
            keyboard.Enabled = false;
            Settings.Keyboard = keyboard;
            Committed?.Invoke();
        }
      
        /// <summary>
        /// The id must be the settings member name ZoomKey or InteractKey; any other id is ignored.
        /// The key is always written, so omitting value passes -1, giving an unassigned binding
        /// stored as 0 that replaces any existing one. Calling twice with the same id lists the
        /// name twice.
        /// </summary>
        public void Add(string id, int value = -1)
        {
            switch (id)
            {
                case nameof(Settings.Keyboard.ZoomKey):
                    Zoom = FromUntiyKeyCode(value);
                    _visibleProperties.Add(nameof(Zoom));
                    break;
                case nameof(Settings.Keyboard.InteractKey):
                    Interact = FromUntiyKeyCode(value);
                    _visibleProperties.Add(nameof(Interact));
                    break;
            }
        }

        /// <summary>
        /// Picks the hotkey kind by range: 330 and above is an XInput controller button, 323 to 329
        /// a mouse button, 1 to 322 a keyboard key, and 0 or below unassigned. For example 325 goes
        /// to the mouse converter, 5 to the keyboard converter and -1 to UnassignedHotkeySettings.
        /// </summary>
        private HotkeySettings FromUntiyKeyCode(int value)
        {
            if (value >= 330)
            {
                return new XInputControllerHotkeySettings(XInputButtonToUnityKeyCodeConverter.GetButton((KeyCode) value));
            }
            if (value >= 323)
            {
                return new MouseHotkeySettings(MouseButtonToKeyCodeConverter.GetButton((KeyCode) value));
            }
            if (value > 0)
            {
                return new KeyboardHotkeySettings(UnityKeyCodeConverter.ToDirectInputKey((KeyCode) value));
            }
            return new UnassignedHotkeySettings();
        }

        /// <summary>
        /// Values are HotkeySettings objects rather than integer codes; restoring goes to the base
        /// UpdateFeatureSettings, which does nothing.
        /// </summary>
        public override Dictionary<string, object> FeatureSettingsAsDictionary()
        {
            return new Dictionary<string, object>
            {
                ["Interact"] = Interact,
                ["Zoom"] = Zoom,
            };
        }

        private T GetFeatureSavedSettingValueByName<T>(KeyValuePair<string,object> o, string name)
        {
            return ((JObject)o.Value)[name].Value<T>();
        }
    }

    public static class HotkeySettingsExtensions
    {
        /// <summary>
        /// Checks run in order. Null gives -1 and unassigned gives 0. A keyboard key gives its
        /// converted code, a mouse button gives its code only when above 0 and at most XButton2,
        /// and an XInput button gives its converted code. Joystick bindings, mouse buttons outside
        /// that range and any other type give -1.
        /// </summary>
        public static int ToUnityKeyCode(this HotkeySettings value)
        {
            if (value == null)
            {
                return -1;
            }
            if (value is UnassignedHotkeySettings)
            {
                return 0;
            }
            var keyboardHotkeySettings = value as KeyboardHotkeySettings;
            if (keyboardHotkeySettings != null)
            {
                return (int) SupportedUnity.UnityKeyCodeConverter.FromDirectInputKey(keyboardHotkeySettings.ActivatorKey);
            }
            var mouseHotkeySettings = value as MouseHotkeySettings;
            if (mouseHotkeySettings != null && mouseHotkeySettings.ActivatorButton > 0 && mouseHotkeySettings.ActivatorButton <= MouseButton.XButton2)
            {
                return (int) MouseButtonToKeyCodeConverter.GetKeyCode(mouseHotkeySettings.ActivatorButton);
            }
            if (value is JoystickHotkeySettings)
            {
                return -1;
            }

            var xInputHotkeySettings = value as XInputControllerHotkeySettings;
            if (xInputHotkeySettings != null)
            {
                return (int) XInputButtonToUnityKeyCodeConverter.GetKeyCode(xInputHotkeySettings.ActivatorButton);
            }

            return -1;
        }
    }
}
