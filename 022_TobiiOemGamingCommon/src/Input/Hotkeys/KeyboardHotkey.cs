using System;

namespace Tobii.Oem.Gaming.Common.Input.Hotkeys
{
    /////////////////////////////////////////////////////////////////////////////////
    // The following FxCop suppression is necessary to be able to use the events
    // EventPatternChecker is happy but still "CodeAnalysis" will complain.
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]

    /// <summary>
    /// KeyboardHotkey supports a hotkey based on a keyboard key and part of the Api
    /// Tobii.Oem.Gaming.Common.Input.Hotkeys.
    /// 
    /// Part of Assembly.Type: Tobii.Oem.Gaming.Common Tobii.Oem.Gaming.Common.Input.Hotkeys.KeyboardHotkey.cs
    /// 
    /// Own source file for testability purposes only.
    /// </summary>
    /// <remarks>
    /// Part of Tobii.Oem.Gaming.Common Experience Framework.
    /// </remarks>
    public class KeyboardHotkey : DisposableBase, IHotkey
    {
        private readonly KeyboardHotkeySettings _settings;
        private readonly IKeyboard _keyboard;
        private readonly IHotkeyModifierValidator _hotkeyModifierValidator;

        /// <summary>Indicates if this hotkey is enabled for triggering events.
        /// <para>See <seealso cref="IHotkey"/></para>
        /// <para>Part of Hotkey Api</para>
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>See <seealso cref="IHotkey"/></summary>
        public event EventHandler<Events.HotkeyTriggeredEventArgs> HotkeyTriggered = (sender, e) => { };

        /// <summary>
        /// Construct a KeyboardHotkey with specific settings and tool either keyboard or mouse.
        /// </summary>
        /// <param name="settings">The settings for this keyboard hotkey.</param>
        /// <param name="keyboard">This hotkey is running based on specific keyboard button events</param>
        /// <param name="hotkeyModifierValidator">Makes sure the required modifier for this specific keyboard hotkey is pressed.</param>
        public KeyboardHotkey(KeyboardHotkeySettings settings, IKeyboard keyboard, IHotkeyModifierValidator hotkeyModifierValidator)
        {
            _settings = settings;
            _keyboard = keyboard;
            _hotkeyModifierValidator = hotkeyModifierValidator;
            // The handlers hold this instance through the keyboard, so it stays reachable and
            // keeps firing until disposed.
            _keyboard.KeyDown += KeyboardOnKeyDown;
            _keyboard.KeyUp += KeyboardOnKeyUp;
            // Set after subscribing. Enabled starts as false, so any event before this line is
            // ignored.
            Enabled = true;
        }

        private void KeyboardOnKeyUp(object sender, Events.KeyEventArgs keyEventArgs)
        {
            // Disabled hotkeys, and hotkeys not set to fire on release, return before the key or
            // modifiers are looked at. If both TriggerOnPress and TriggerOnRelease are set, one
            // keystroke fires twice.
            if (!Enabled || !_settings.TriggerOnRelease)
            {
                return;
            }

            if (keyEventArgs.Key != _settings.ActivatorKey)
            {
                return;
            }

            // Modifiers are checked last, only after the key matches. The validator receives the
            // whole settings object, not the event.
            if (!_hotkeyModifierValidator.ValidateModifiersForKeyboard(_settings))
            {
                return;
            }

            // The argument is true for a release and false for a press. HotkeyTriggered starts
            // with an empty handler, so it can be raised without a null check.
            HotkeyTriggered(this, new Events.HotkeyTriggeredEventArgs(true));
        }

        private void KeyboardOnKeyDown(object sender, Events.KeyEventArgs keyEventArgs)
        {
            if (!Enabled || !_settings.TriggerOnPress)
            {
                return;
            }

            if (keyEventArgs.Key != _settings.ActivatorKey)
            {
                return;
            }

            if (!_hotkeyModifierValidator.ValidateModifiersForKeyboard(_settings))
            {
                return;
            }

            // A press passes false, which is how listeners tell it apart from a release.
            HotkeyTriggered(this, new Events.HotkeyTriggeredEventArgs(false));
        }

        /// <summary>
        /// This is a abstract method in the base class Disposable.
        /// <para>See <seealso cref="DisposableBase.DisposeManagedResources"/></para>
        /// <para>MSDN http://msdn.microsoft.com/en-us/library/b1yfkh5e%28VS.80%29.aspx</para>
        /// <para>Part of Tobii.Oem.Gaming.Common Api</para>
        /// </summary>
        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();
            // Removing both handlers stops all further triggers and drops the keyboard's reference
            // to this hotkey.
            _keyboard.KeyDown -= KeyboardOnKeyDown;
            _keyboard.KeyUp -= KeyboardOnKeyUp;
        }
    }
}
