using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SharpDX.DirectInput;

namespace Tobii.Oem.Gaming.Common.Input.Hotkeys
{
    /// <summary>
    /// What fires a hotkey: one activator (set by the subclass) plus the modifiers that must be
    /// held. Each XxxHotkeySettings builds the XxxHotkey of the same name (SettingsToMasterTypeFactory).
    /// Kind names the subclass, so the settings read back from JSON as the same kind.
    /// </summary>
    [JsonConverter(typeof(HotkeySettingsJsonConverter))]
    public abstract class HotkeySettings
    {
        /// <summary>
        /// Written to JSON with the rest and read back by the converter to pick the subclass, so
        /// renaming or moving a subclass makes stored settings read as unassigned.
        /// </summary>
        public string Kind => GetType().Name;

        /// <summary>
        /// By default a hotkey fires on press only; with both flags set it fires on press and again
        /// on release.
        /// </summary>
        public bool TriggerOnPress { get; set; } = true;

        public bool TriggerOnRelease { get; set; }

        public List<Key> ModifierKeys { get; set; } = new List<Key>();

        public List<MouseButton> ModifierMouseButtons { get; set; } = new List<MouseButton>();

        public List<XInputControllerButton> ModifierXInputControllerButtons { get; set; } = new List<XInputControllerButton>();

        public List<DirectInputJoystickButton> ModifierJoystickButtons { get; set; } = new List<DirectInputJoystickButton>();

        protected abstract string ActivatorText { get; }

        /// <summary>
        /// Lists modifiers device by device, then the activator. For example, modifier LeftControl
        /// with activator key F gives "LeftControl + F".
        /// </summary>
        public override string ToString()
        {
            return string.Join(" + ", ModifierKeys.Select(k => k.ToString())
                .Concat(ModifierMouseButtons.Select(b => b.ToString()))
                .Concat(ModifierXInputControllerButtons.Select(b => b.ToString()))
                .Concat(ModifierJoystickButtons.Select(b => b.JoystickName + " " + b.Button))
                .Concat(new[] { ActivatorText }));
        }
    }

    public class KeyboardHotkeySettings : HotkeySettings
    {
        /// <summary>
        /// Private but still reached: the JSON converter creates instances through this constructor
        /// before filling their properties.
        /// </summary>
        private KeyboardHotkeySettings()
        {
        }

        public KeyboardHotkeySettings(Key activatorKey)
        {
            ActivatorKey = activatorKey;
        }

        public Key ActivatorKey { get; set; }

        protected override string ActivatorText => ActivatorKey.ToString();
    }

    public class MouseHotkeySettings : HotkeySettings
    {
        private MouseHotkeySettings()
        {
        }

        public MouseHotkeySettings(MouseButton activatorButton)
        {
            ActivatorButton = activatorButton;
        }

        public MouseButton ActivatorButton { get; set; }

        protected override string ActivatorText => ActivatorButton.ToString();
    }

    public class XInputControllerHotkeySettings : HotkeySettings
    {
        private XInputControllerHotkeySettings()
        {
        }

        public XInputControllerHotkeySettings(XInputControllerButton activatorButton)
        {
            ActivatorButton = activatorButton;
        }

        public XInputControllerButton ActivatorButton { get; set; }

        protected override string ActivatorText => ActivatorButton.ToString();
    }

    public class JoystickHotkeySettings : HotkeySettings
    {
        private JoystickHotkeySettings()
        {
        }

        public JoystickHotkeySettings(DirectInputJoystickButton activatorButton)
        {
            ActivatorButton = activatorButton;
        }

        public DirectInputJoystickButton ActivatorButton { get; set; }

        protected override string ActivatorText => ActivatorButton.JoystickName + " " + ActivatorButton.Button;
    }

    public class UnassignedHotkeySettings : HotkeySettings
    {
        protected override string ActivatorText => "Unassigned";
    }

    /// <summary>
    /// Reads hotkey settings back as the kind they were written as; unknown kinds read as
    /// unassigned.
    /// </summary>
    public class HotkeySettingsJsonConverter : JsonConverter
    {
        /// <summary>
        /// Writing falls back to the default serializer, which includes the public Kind property
        /// that reading depends on.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return typeof(HotkeySettings).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null stays null rather than becoming unassigned settings.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var jObject = JObject.Load(reader);
            // Kind is looked up only in this namespace and assembly. A missing Kind finds no type
            // and so also reads as unassigned.
            var type = typeof(HotkeySettings).Assembly.GetType(typeof(HotkeySettings).Namespace + "." + (string)jObject["Kind"]);
            if (type == null || !typeof(HotkeySettings).IsAssignableFrom(type) || type.IsAbstract)
            {
                type = typeof(UnassignedHotkeySettings);
            }

            // True allows the private parameterless constructors of the subclasses.
            var settings = (HotkeySettings)Activator.CreateInstance(type, true);
            // Kind has no setter, so its stored value serves only to choose the type.
            serializer.Populate(jObject.CreateReader(), settings);
            return settings;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
