/*
 * Stores each HotkeyComponent case as a JSON object with a single property that names the device,
 * such as keyboard, and holds the key or button value. It also reads such objects back into the
 * matching case. Writing wraps the value in a private one-property record so that the serializer
 * produces that shape. Reading loads a JObject and tests the device keys in a fixed order.
 * Unrecognised cases are written as null. Input that is null or has none of the four keys reads as
 * null.
 */
using System;
using Tobii.GameHub.Next.Core.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace Tobii.GameHub.Next.App.Serialization {
    public class HotkeyComponentConverter : JsonConverter<HotkeyComponent> {
        public override void WriteJson(JsonWriter writer, HotkeyComponent value, JsonSerializer serializer) {
            switch (value) {
                // Each record's property name becomes the JSON key, so renaming a record property
                // changes the stored format and must stay in step with the strings ReadJson
                // checks.
                case HotkeyComponent.Keyboard identifier:
                    serializer.Serialize(
                        writer,
                        new KeyboardJson(identifier.KeyboardKey));
                    break;
                case HotkeyComponent.Mouse identifier1:
                    serializer.Serialize(
                        writer,
                        new MouseJson(identifier1.MouseButton));
                    break;
                case HotkeyComponent.XInputController identifier2:
                    serializer.Serialize(
                        writer,
                        new XInputControllerJson(identifier2.XInputControllerButton));
                    break;
                case HotkeyComponent.Joystick identifier3:
                    serializer.Serialize(
                        writer,
                        new JoystickJson(identifier3.JoystickButton));
                    break;
                default:
                    serializer.Serialize(writer, null);
                    break;
            }
        }

        public override HotkeyComponent ReadJson(JsonReader reader, Type objectType, HotkeyComponent existingValue, bool hasExistingValue, JsonSerializer serializer) {
            var jsonObject = serializer.Deserialize<JObject?>(reader);
            if (jsonObject != null) {
                // JObject.TryGetValue matches the key exactly, so the writer must emit these
                // camel-case names. If an object held several device keys, the first one checked
                // here wins.
                if (jsonObject.TryGetValue("keyboard", out var keyToken)) {
                    return new HotkeyComponent.Keyboard(keyToken.ToObject<KeyboardKey>(serializer));
                }
                    
                if (jsonObject.TryGetValue("mouse", out var mouseToken)) {
                    return new HotkeyComponent.Mouse(mouseToken.ToObject<MouseButton>(serializer));
                }

                if (jsonObject.TryGetValue("xInputController", out var xinputControllerToken)) {
                    return new HotkeyComponent.XInputController(xinputControllerToken.ToObject<XInputControllerButton>(serializer));
                }

                if (jsonObject.TryGetValue("joystick", out var joystickToken)) {
                    return new HotkeyComponent.Joystick(joystickToken.ToObject<JoystickButton>(serializer));
                }
            }
            return null;
        }

        #region Internal classes

        private record KeyboardJson(KeyboardKey Keyboard);
        private record MouseJson(MouseButton Mouse);
        private record XInputControllerJson(XInputControllerButton XInputController);
        private record JoystickJson(JoystickButton Joystick);

        #endregion
    }
}
