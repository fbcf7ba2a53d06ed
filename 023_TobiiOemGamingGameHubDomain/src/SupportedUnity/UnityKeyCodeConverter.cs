/*
 * Translates between Unity KeyCode values, Windows virtual-key codes and SharpDX DirectInput Key
 * values. Virtual codes come from the hand-written switch in ToVirtualKey, and FromVirtualKey
 * inverts it by running every KeyCode through that switch once and caching the non-zero results.
 * DirectInput conversions work the same way around TranslateFromDirectInputKey, with both
 * directions sharing one cache. Each cache is built lazily on first use under its own lock. Keys
 * with no counterpart come back as KeyCode.None, 0 or the default Key value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharpDX.DirectInput;
using UnityEngine;

namespace Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity
{
    public static class UnityKeyCodeConverter
    {
        /// <summary>
        /// Each lock guards only the one-time creation of its own dictionary, so the two caches are
        /// built independently; later reads take no lock.
        /// </summary>
        private static readonly object VirtualKeyCacheLock = new object();
        private static readonly object DirectInputKeyCacheLock = new object();

        /// <summary>
        /// Maps a virtual-key code to a KeyCode and holds only KeyCodes that ToVirtualKey maps to a
        /// non-zero code. It stays null until FromVirtualKey is first called.
        /// </summary>
        private static Dictionary<int, KeyCode> _virtualKeyCache;
        /// <summary>
        /// Maps a DirectInput Key to a KeyCode and holds only Keys that TranslateFromDirectInputKey
        /// does not map to KeyCode.None. It stays null until InitDirectInputKeyCache runs.
        /// </summary>
        private static Dictionary<Key, KeyCode> _directInputKeyCache;

        public static KeyCode FromVirtualKey(int virtualKey)
        {
            lock (VirtualKeyCacheLock)
            {
                if (_virtualKeyCache == null)
                {
                    // Every KeyCode goes through ToVirtualKey, pairs whose result is 0 (no
                    // mapping) are dropped, and the rest are keyed by virtual code. ToDictionary
                    // throws on a repeated key, so no two KeyCodes in the switch may share a
                    // virtual code.
                    _virtualKeyCache =
                        (from c in Enum.GetValues(typeof (KeyCode)).Cast<KeyCode>()
                            select Tuple.Create(c, ToVirtualKey(c))
                        into t
                            where t.Item2 != 0
                            select t).ToDictionary(t => t.Item2, t => t.Item1);
                }
            }

            // For example, 65 finds KeyCode.A, while 0 or any code absent from the switch gives
            // KeyCode.None.
            return _virtualKeyCache.ContainsKey(virtualKey) ? _virtualKeyCache[virtualKey] : KeyCode.None;
        }

        /// <summary>
        /// The cast does not check that the integer is a defined KeyCode. Undefined values reach
        /// the default case and give 0.
        /// </summary>
        public static int ToVirtualKey(int unityKey)
        {
            return ToVirtualKey((KeyCode) unityKey);
        }

        /// <summary>
        /// Any KeyCode the switch does not list gives 0, and FromVirtualKey treats 0 as "no
        /// mapping". Ranged cases add the key's offset within a run of KeyCode values, so each run
        /// must be contiguous in the enum.
        /// </summary>
        public static int ToVirtualKey(KeyCode key)
        {
            //https://msdn.microsoft.com/en-us/library/dd375731(v=vs.85).aspx
            int virtualKey;
            switch (key)
            {
                case KeyCode.Backspace:
                    virtualKey = 8;
                    break;
                case KeyCode.Tab:
                    virtualKey = 9;
                    break;
                case KeyCode.Return:
                    virtualKey = 13;
                    break;
                case KeyCode.Escape:
                    virtualKey = 27;
                    break;
                case KeyCode.Space:
                    virtualKey = 32;
                    break;
                case KeyCode.Alpha0:
                case KeyCode.Alpha1:
                case KeyCode.Alpha2:
                case KeyCode.Alpha3:
                case KeyCode.Alpha4:
                case KeyCode.Alpha5:
                case KeyCode.Alpha6:
                case KeyCode.Alpha7:
                case KeyCode.Alpha8:
                case KeyCode.Alpha9:
                    // Digits map to their ASCII character codes: Alpha7 gives 48 + 7 = 55.
                    virtualKey = (int) '0' + (key - KeyCode.Alpha0);
                    break;
                case KeyCode.A:
                case KeyCode.B:
                case KeyCode.C:
                case KeyCode.D:
                case KeyCode.E:
                case KeyCode.F:
                case KeyCode.G:
                case KeyCode.H:
                case KeyCode.I:
                case KeyCode.J:
                case KeyCode.K:
                case KeyCode.L:
                case KeyCode.M:
                case KeyCode.N:
                case KeyCode.O:
                case KeyCode.P:
                case KeyCode.Q:
                case KeyCode.R:
                case KeyCode.S:
                case KeyCode.T:
                case KeyCode.U:
                case KeyCode.V:
                case KeyCode.W:
                case KeyCode.X:
                case KeyCode.Y:
                case KeyCode.Z:
                    // Letters map to the uppercase ASCII code: KeyCode.C is two past A, giving 65
                    // + 2 = 67.
                    virtualKey = (int) 'A' + (key - KeyCode.A);
                    break;
                case KeyCode.Delete:
                    virtualKey = 46;
                    break;
                case KeyCode.Keypad0:
                case KeyCode.Keypad1:
                case KeyCode.Keypad2:
                case KeyCode.Keypad3:
                case KeyCode.Keypad4:
                case KeyCode.Keypad5:
                case KeyCode.Keypad6:
                case KeyCode.Keypad7:
                case KeyCode.Keypad8:
                case KeyCode.Keypad9:
                    // Keypad digits count up from 96, so Keypad3 gives 99.
                    virtualKey = 96 + (key - KeyCode.Keypad0);
                    break;
                case KeyCode.KeypadPeriod:
                    virtualKey = 110;
                    break;
                case KeyCode.KeypadDivide:
                    virtualKey = 111;
                    break;
                case KeyCode.KeypadMultiply:
                    virtualKey = 106;
                    break;
                case KeyCode.KeypadMinus:
                    virtualKey = 109;
                    break;
                case KeyCode.KeypadPlus:
                    virtualKey = 107;
                    break;
                case KeyCode.KeypadEnter:
                    virtualKey = 108;
                    break;
                case KeyCode.UpArrow:
                    virtualKey = 38;
                    break;
                case KeyCode.DownArrow:
                    virtualKey = 40;
                    break;
                case KeyCode.RightArrow:
                    virtualKey = 39;
                    break;
                case KeyCode.LeftArrow:
                    virtualKey = 37;
                    break;
                case KeyCode.Insert:
                    virtualKey = 45;
                    break;
                case KeyCode.Home:
                    virtualKey = 36;
                    break;
                case KeyCode.End:
                    virtualKey = 35;
                    break;
                case KeyCode.PageUp:
                    virtualKey = 33;
                    break;
                case KeyCode.PageDown:
                    virtualKey = 34;
                    break;
                case KeyCode.F1:
                case KeyCode.F2:
                case KeyCode.F3:
                case KeyCode.F4:
                case KeyCode.F5:
                case KeyCode.F6:
                case KeyCode.F7:
                case KeyCode.F8:
                case KeyCode.F9:
                case KeyCode.F10:
                case KeyCode.F11:
                case KeyCode.F12:
                case KeyCode.F13:
                case KeyCode.F14:
                case KeyCode.F15:
                    // F-keys count up from 112, so F4 gives 112 + 3 = 115 and F15 gives 126.
                    virtualKey = 112 + (key - KeyCode.F1);
                    break;
                case KeyCode.Numlock:
                    virtualKey = 144;
                    break;
                case KeyCode.CapsLock:
                    virtualKey = 20;
                    break;
                case KeyCode.ScrollLock:
                    virtualKey = 145;
                    break;
                // Shift, Control and Alt map only to side-specific codes, so this switch produces
                // no generic modifier code.
                case KeyCode.RightShift:
                    virtualKey = 161;
                    break;
                case KeyCode.LeftShift:
                    virtualKey = 160;
                    break;
                case KeyCode.RightControl:
                    virtualKey = 163;
                    break;
                case KeyCode.LeftControl:
                    virtualKey = 162;
                    break;
                case KeyCode.RightAlt:
                    virtualKey = 165;
                    break;
                case KeyCode.LeftAlt:
                    virtualKey = 164;
                    break;
                default:
                    virtualKey = 0;
                    break;
            }

            return virtualKey;
        }


        /// <summary>
        /// Scans the cache values linearly and returns the Key of the first entry holding this
        /// KeyCode. When none matches, FirstOrDefault yields a default pair, so the result is the
        /// default Key value rather than an error.
        /// </summary>
        public static Key ToDirectInputKey(KeyCode keyCode)
        {
            InitDirectInputKeyCache();
            return _directInputKeyCache.FirstOrDefault(kv => kv.Value == keyCode).Key;
        }

        /// <summary>
        /// Keys the translation leaves unmapped are absent from the cache and give KeyCode.None.
        /// </summary>
        public static KeyCode FromDirectInputKey(Key key)
        {
            InitDirectInputKeyCache();

            return _directInputKeyCache.ContainsKey(key)
                ? _directInputKeyCache[key]
                : KeyCode.None;
        }

        private static void InitDirectInputKeyCache()
        {
            lock (DirectInputKeyCacheLock)
            {
                if (_directInputKeyCache == null)
                {
                    // Every Key goes through TranslateFromDirectInputKey, pairs mapping to None
                    // are dropped, and the result is keyed by Key. Each Key value may appear only
                    // once, otherwise ToDictionary throws.
                    _directInputKeyCache =
                        (from c in Enum.GetValues(typeof(Key)).Cast<Key>()
                         select Tuple.Create(c, TranslateFromDirectInputKey(c))
                        into t
                         where t.Item2 != KeyCode.None
                         select t).ToDictionary(t => t.Item1, t => t.Item2);
                }
            }
        }

        /// <summary>
        /// Keys whose DirectInput name differs from the Unity name are mapped explicitly, as Back,
        /// NumberLock, the NumberPad digits, the arrows, PrintScreen and the Windows keys are. Keys
        /// whose names match go through ConvertByString. Keys not listed give KeyCode.None and stay
        /// out of the cache.
        /// </summary>
        private static KeyCode TranslateFromDirectInputKey(Key key)
        {
            //https://msdn.microsoft.com/en-us/library/windows/desktop/ee416627(v=vs.85).aspx
            //https://docs.unity3d.com/ScriptReference/KeyCode.html

            switch (key)
            {
                case Key.Escape:
                    return KeyCode.Escape;
                case Key.D1:
                case Key.D2:
                case Key.D3:
                case Key.D4:
                case Key.D5:
                case Key.D6:
                case Key.D7:
                case Key.D8:
                case Key.D9:
                    // D1 to D9 map by offset: D4 is three past D1, giving Alpha1 + 3 = Alpha4. D0
                    // is handled on its own because the formula counts from D1.
                    return (KeyCode)((int)KeyCode.Alpha1 + ((int)key - (int)Key.D1));
                case Key.D0:
                    return KeyCode.Alpha0;
                case Key.Minus:
                case Key.Equals:
                    return ConvertByString(key);
                case Key.Back:
                    return KeyCode.Backspace;

                case Key.Tab:
                case Key.Q:
                case Key.W:
                case Key.E:
                case Key.R:
                case Key.T:
                case Key.Y:
                case Key.U:
                case Key.I:
                case Key.O:
                case Key.P:
                case Key.LeftBracket:
                case Key.RightBracket:
                case Key.Return:
                case Key.LeftControl:
                case Key.A:
                case Key.S:
                case Key.D:
                case Key.F:
                case Key.G:
                case Key.H:
                case Key.J:
                case Key.K:
                case Key.L:
                case Key.Semicolon:
                case Key.LeftShift:
                case Key.Backslash:
                case Key.Z:
                case Key.X:
                case Key.C:
                case Key.V:
                case Key.B:
                case Key.N:
                case Key.M:
                case Key.Comma:
                case Key.Period:
                case Key.Slash:
                case Key.RightShift:
                    return ConvertByString(key);


                case Key.LeftAlt:
                case Key.Space:
                case Key.F1:
                case Key.F2:
                case Key.F3:
                case Key.F4:
                case Key.F5:
                case Key.F6:
                case Key.F7:
                case Key.F8:
                case Key.F9:
                case Key.F10:
                    return ConvertByString(key);

                case Key.NumberLock:
                    return KeyCode.Numlock;
                case Key.ScrollLock:
                    return ConvertByString(key);
                case Key.NumberPad7:
                    return KeyCode.Keypad7;
                case Key.NumberPad8:
                    return KeyCode.Keypad8;
                case Key.NumberPad9:
                    return KeyCode.Keypad9;

                case Key.NumberPad4:
                    return KeyCode.Keypad4;
                case Key.NumberPad5:
                    return KeyCode.Keypad5;
                case Key.NumberPad6:
                    return KeyCode.Keypad6;

                case Key.NumberPad1:
                    return KeyCode.Keypad1;
                case Key.NumberPad2:
                    return KeyCode.Keypad2;
                case Key.NumberPad3:
                    return KeyCode.Keypad3;
                case Key.NumberPad0:
                    return KeyCode.Keypad0;
                case Key.F11:
                case Key.F12:
                case Key.F13:
                case Key.F14:
                case Key.F15:
                    return ConvertByString(key);
                // ToVirtualKey has no case for KeypadEquals, so this key converts to DirectInput
                // but yields 0 as a virtual key.
                case Key.NumberPadEquals:
                    return KeyCode.KeypadEquals;
                case Key.NumberPadEnter:
                    return KeyCode.KeypadEnter;
                case Key.RightControl:
                    return ConvertByString(key);

                case Key.PrintScreen:
                    return KeyCode.Print;
                case Key.RightAlt:
                case Key.Pause:
                case Key.Home:
                case Key.End:
                    return ConvertByString(key);
                case Key.Up:
                    return KeyCode.UpArrow;
                case Key.PageUp:
                    return ConvertByString(key);
                case Key.Left:
                    return KeyCode.LeftArrow;
                case Key.Right:
                    return KeyCode.RightArrow;
                case Key.Insert:
                    return ConvertByString(key);
                case Key.Down:
                    return KeyCode.DownArrow;
                case Key.PageDown:
                case Key.Delete:
                    return ConvertByString(key);
                case Key.LeftWindowsKey:
                    return KeyCode.LeftWindows;
                case Key.RightWindowsKey:
                    return KeyCode.RightWindows;

                default:
                    return KeyCode.None;
            }
        }

        /// <summary>
        /// Parses the Key's name as a KeyCode name, ignoring case, so Key.LeftBracket becomes
        /// KeyCode.LeftBracket. If a Key sent here has a name with no matching KeyCode, Enum.Parse
        /// throws ArgumentException. That exception surfaces while InitDirectInputKeyCache builds
        /// the cache.
        /// </summary>
        private static KeyCode ConvertByString(Key key)
        {
            var keyString = key.ToString();
            return (KeyCode)Enum.Parse(typeof(KeyCode), keyString, true);
        }
    }
}
