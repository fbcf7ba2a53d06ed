/*
 * Models a hotkey as a set of modifier inputs plus one activator, each drawn from keyboard keys,
 * mouse buttons, XInput controller buttons or joystick buttons. It also decides whether a snapshot
 * of pressed inputs satisfies those modifiers. Callers pass four pressed-input lists, one per
 * device kind, to AreModifiersValid. The activator is used there only to leave it out of the
 * exact-combination count. Factory methods build single-activator hotkeys with default trigger
 * flags, and two derived records hold an empty, unassigned form.
 */
namespace Tobii.GameHub.Next.Core.Model
{
    using System;
    using System.Collections.Immutable;
    using System.Linq;

    /// <summary>
    /// Each variant wraps one input, and records compare by value, so two Keyboard components
    /// holding the same key are equal; the equality and set checks below rely on this.
    /// </summary>
    public abstract record HotkeyComponent
    {
        public sealed record Keyboard(KeyboardKey KeyboardKey) : HotkeyComponent;
        public sealed record Mouse(MouseButton MouseButton) : HotkeyComponent;
        public sealed record XInputController(XInputControllerButton XInputControllerButton) : HotkeyComponent;
        public sealed record Joystick(JoystickButton JoystickButton) : HotkeyComponent;
    }

    public record HotkeySettings(
        IImmutableList<HotkeyComponent> Modifiers,
        HotkeyComponent? Activator,
        bool TriggerOnPress,
        bool TriggerOnRelease,
        bool RequireExactCombination
    )
    {
        /// <summary>
        /// Compares only the activator and the modifiers; the trigger flags and
        /// RequireExactCombination are ignored. Modifiers are compared as sets, so order and
        /// repeats do not matter: [Ctrl, Shift] matches [Shift, Ctrl, Shift]. Activators use record
        /// equality, so two null activators match.
        /// </summary>
        public bool IsSameHotkeyCombination(HotkeySettings other)
        {
            return
                this.Activator == other.Activator &&
                this.Modifiers.ToImmutableHashSet().SetEquals(other.Modifiers);
        }

        public bool AreModifiersValid(
            IImmutableList<KeyboardKey> pressedKeyboardKeys,
            IImmutableList<MouseButton> pressedMouseButtons,
            IImmutableList<XInputControllerButton> pressedXInputControllerButtons,
            IImmutableList<JoystickButton> pressedJoystickButtons)
        {
            // Preconditions: All hotkey modifiers are pressed
            if (
                !this.Modifiers
                .OfType<HotkeyComponent.Keyboard>()
                .All(k => pressedKeyboardKeys.Contains(k.KeyboardKey)) ||
                !this.Modifiers
                .OfType<HotkeyComponent.Mouse>()
                .All(m => pressedMouseButtons.Contains(m.MouseButton)) ||
                !this.Modifiers
                .OfType<HotkeyComponent.XInputController>()
                .All(x => pressedXInputControllerButtons.Contains(x.XInputControllerButton)) ||
                !this.Modifiers
                .OfType<HotkeyComponent.Joystick>()
                .All(j => pressedJoystickButtons.Contains(j.JoystickButton))
            ) return false;

            // If we want exact hotkey combinations, all pressed inputs except the activator
            // must also count towards the number of modifiers of the hotkey
            if (RequireExactCombination)
            {
                // Counts every pressed input of every kind, dropping all entries equal to the
                // activator. With modifiers Ctrl+Shift, activator A and pressed keys Ctrl, Shift,
                // A, the count is 2 and matches the two modifiers. Adding Alt makes it 3 and the
                // check fails. A held mouse or controller button also adds to the count.
                var numSuperfluousModifierKeys =
                    (
                        Activator is HotkeyComponent.Keyboard(var activatorKeyboardKey)
                            ? pressedKeyboardKeys.Count(k => k != activatorKeyboardKey)
                            : pressedKeyboardKeys.Count
                    ) +
                    (
                        Activator is HotkeyComponent.Mouse(var activatorMouseButton)
                            ? pressedMouseButtons.Count(m => m != activatorMouseButton)
                            : pressedMouseButtons.Count
                    ) +
                    (
                        Activator is HotkeyComponent.XInputController(var activatorXInputControllerButton)
                            ? pressedXInputControllerButtons.Count(x => x != activatorXInputControllerButton)
                            : pressedXInputControllerButtons.Count
                    ) +
                    (
                        Activator is HotkeyComponent.Joystick(var activatorJoystickButton)
                            ? pressedJoystickButtons.Count(j => j != activatorJoystickButton)
                            : pressedJoystickButtons.Count
                    );

                if (numSuperfluousModifierKeys != this.Modifiers.Count) return false;
            }
            // Without exact mode, extra held inputs are allowed once every modifier is pressed.
            // Whether the activator itself is pressed is not checked here.
            return true;
        }

        /// <summary>
        /// Builds a hotkey with no modifiers that fires on press only and tolerates extra held
        /// inputs.
        /// </summary>
        public static HotkeySettings CreateWithActivator(HotkeyComponent activator)
        {
            return new HotkeySettings(
                ImmutableArray<HotkeyComponent>.Empty,
                activator,
                TriggerOnPress: true,
                TriggerOnRelease: false,
                RequireExactCombination: false
            );
        }

        public static HotkeySettings CreateWithKeyboardActivator(KeyboardKey keyboardKey)
        {
            return HotkeySettings.CreateWithActivator(new HotkeyComponent.Keyboard(keyboardKey));
        }

        public static HotkeySettings CreateWithMouseActivator(MouseButton mouseButton)
        {
            return HotkeySettings.CreateWithActivator(new HotkeyComponent.Mouse(mouseButton));
        }

        public static HotkeySettings CreateWithXInputControllerActivator(XInputControllerButton xInputControllerButton)
        {
            return HotkeySettings.CreateWithActivator(new HotkeyComponent.XInputController(xInputControllerButton));
        }

        public static HotkeySettings CreateWithJoystickActivator(JoystickButton joystickButton)
        {
            return HotkeySettings.CreateWithActivator(new HotkeyComponent.Joystick(joystickButton));
        }
    }

    /// <summary>
    /// Holds the same field values as PreviewHotkeySettings, but record equality also compares the
    /// runtime type. As a result, == never treats the two as equal, while IsSameHotkeyCombination
    /// treats them as the same combination.
    /// </summary>
    public record UnassignedHotkeySettings()
        : HotkeySettings(
            ImmutableArray<HotkeyComponent>.Empty,
            Activator: null,
            TriggerOnPress: false,
            TriggerOnRelease: false,
            RequireExactCombination: false
        );

    public record PreviewHotkeySettings()
        : HotkeySettings(
            ImmutableArray<HotkeyComponent>.Empty,
            Activator: null,
            TriggerOnPress: false,
            TriggerOnRelease: false,
            RequireExactCombination: false
        );

    /// <summary>
    /// Value equality covers the id, the name and the button index, so the same button reported
    /// under a different name counts as a different button for the Contains checks.
    /// </summary>
    public record struct JoystickButton(Guid JoystickId, string JoystickName, int Button);
}
