/*
 * Translates key identifiers between Unity's KeyCode, integer virtual-key codes and SharpDX
 * DirectInput Key values. Two hand-written switch tables hold all the mappings: ToVirtualKey maps
 * KeyCode to a code, and TranslateFromDirectInputKey maps Key to KeyCode. The reverse lookups are
 * answered from dictionaries that are built lazily and once, by passing every enum value through
 * those tables and dropping results of zero. A key that a table does not cover comes back as zero
 * from ToVirtualKey and as KeyCode.None from the From methods, so adding a case to a switch
 * extends both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharpDX.DirectInput;
using UnityEngine;

namespace Tobii.GameHub.Domain.SupportedUnity
{
    public static class UnityKeyCodeConverter
    {
        /// <summary>
        /// Inverse of ToVirtualKey, keyed by code. It stays null until the first FromVirtualKey
        /// call fills it.
        /// </summary>
        private static Dictionary<int, KeyCode> _virtualKeyCache;
        /// <summary>
        /// DirectInput-to-KeyCode map. It holds only keys that TranslateFromDirectInputKey resolves
        /// to something other than KeyCode.None, and it stays null until first use.
        /// </summary>
        private static Dictionary<Key, KeyCode> _directInputKeyCache;
        
        /// <summary>
        /// Each cache has its own lock, so building one cache never waits on the other.
        /// </summary>
        private static readonly object VirtualKeyCacheLock = new object();
        private static readonly object DirectInputKeyCacheLock = new object();

        /// <summary>
        /// Converts virtual key to UnityEngine.KeyCode.
        /// </summary>
        /// <param name="virtualKey">Virtual key</param>
        /// <returns>UnityEngine.KeyCode</returns>
        public static KeyCode FromVirtualKey(int virtualKey)
        {
            // The lock makes sure the cache is built only once, even when several threads call in
            // at the same time. Later calls find the field non-null and skip the build.
            lock (VirtualKeyCacheLock)
            {
                if (_virtualKeyCache == null)
                {
                    // Every KeyCode is passed through ToVirtualKey and the pair is inverted. Codes
                    // of zero are dropped because zero means no mapping. For example, KeyCode.A
                    // yields 0x41, so the entry 0x41 to KeyCode.A is added.
                    _virtualKeyCache = Enum.GetValues(typeof(KeyCode)).Cast<KeyCode>()
                        .Select(c => Tuple.Create(c, ToVirtualKey(c)))
                        .Where(t => t.Item2 != 0)
                        .ToDictionary(t => t.Item2, t => t.Item1);
                }    
            }

            // Codes with no entry return KeyCode.None instead of throwing. This includes zero and
            // any code the switch table does not produce.
            if (!_virtualKeyCache.ContainsKey(virtualKey))
            {
                return KeyCode.None;
            }

            return _virtualKeyCache[virtualKey];
        }

        /// <summary>
        /// Converts from KeyCode to virtual key.
        /// </summary>
        public static int ToVirtualKey(int unityKey)
        {
            // The integer is cast without a range check. A value that matches none of the listed
            // KeyCode cases falls through the switch and returns zero.
            return ToVirtualKey((KeyCode)unityKey);
        }

        public static int ToVirtualKey(KeyCode key)
        {
            // Zero is the result for any KeyCode without a case, and FromVirtualKey relies on this
            // to recognise unmapped keys.
            int virtualKey = 0;
            switch (key)
            {
                case KeyCode.Backspace:
                    virtualKey = 0x08;
                    break;
                case KeyCode.Tab:
                    virtualKey = 0x09;
                    break;
                case KeyCode.Return:
                    virtualKey = 0x0D;
                    break;
                case KeyCode.Escape:
                    virtualKey = 0x1B;
                    break;
                case KeyCode.Space:
                    virtualKey = 0x20;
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
                    // Digit keys rely on Alpha0 to Alpha9 being consecutive in KeyCode. Alpha7 is
                    // seven past Alpha0, giving 0x30 + 7 = 0x37.
                    virtualKey = 0x30 + ((int)key - (int)KeyCode.Alpha0);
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
                    // Letters use the same offset scheme and must be consecutive from A. KeyCode.D
                    // is three past A and gives 0x41 + 3 = 0x44.
                    virtualKey = 0x41 + ((int)key - (int)KeyCode.A);
                    break;

                case KeyCode.Delete:
                    virtualKey = 0x2E;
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
                    // Keypad digits map into the block starting at 0x60, so Keypad5 gives 0x60 + 5
                    // = 0x65.
                    virtualKey = 0x60 + ((int)key - (int)KeyCode.Keypad0);
                    break;
                case KeyCode.KeypadPeriod:
                    virtualKey = 0x6E;
                    break;
                case KeyCode.KeypadDivide:
                    virtualKey = 0x6F;
                    break;
                case KeyCode.KeypadMultiply:
                    virtualKey = 0x6A;
                    break;
                case KeyCode.KeypadMinus:
                    virtualKey = 0x6D;
                    break;
                case KeyCode.KeypadPlus:
                    virtualKey = 0x6B;
                    break;
                case KeyCode.KeypadEnter:
                    virtualKey = 0x6C;
                    break;

                case KeyCode.UpArrow:
                    virtualKey = 0x26;
                    break;
                case KeyCode.DownArrow:
                    virtualKey = 0x28;
                    break;
                case KeyCode.RightArrow:
                    virtualKey = 0x27;
                    break;
                case KeyCode.LeftArrow:
                    virtualKey = 0x25;
                    break;
                case KeyCode.Insert:
                    virtualKey = 0x2D;
                    break;
                case KeyCode.Home:
                    virtualKey = 0x24;
                    break;
                case KeyCode.End:
                    virtualKey = 0x23;
                    break;
                case KeyCode.PageUp:
                    virtualKey = 0x21;
                    break;
                case KeyCode.PageDown:
                    virtualKey = 0x22;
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
                    // F1 to F15 are assumed consecutive. F15 is fourteen past F1 and gives 0x70 +
                    // 14 = 0x7E.
                    virtualKey = 0x70 + ((int)key - (int)KeyCode.F1);
                    break;

                case KeyCode.Numlock:
                    virtualKey = 0x90;
                    break;
                case KeyCode.CapsLock:
                    virtualKey = 0x14;
                    break;
                case KeyCode.ScrollLock:
                    virtualKey = 0x91;
                    break;
                // Left and right modifier keys get distinct codes, so each one keeps its own entry
                // in the inverse cache.
                case KeyCode.RightShift:
                    virtualKey = 0xA1;
                    break;
                case KeyCode.LeftShift:
                    virtualKey = 0xA0;
                    break;
                case KeyCode.RightControl:
                    virtualKey = 0xA3;
                    break;
                case KeyCode.LeftControl:
                    virtualKey = 0xA2;
                    break;
                case KeyCode.RightAlt:
                    virtualKey = 0xA5;
                    break;
                case KeyCode.LeftAlt:
                    virtualKey = 0xA4;
                    break;
            }

            return virtualKey;
        }

        /// <summary>
        /// Converts UnityEngine.KeyCode to SharpDX.DirectInput.Key.
        /// </summary>
        /// <param name="keyCode">UnityEngine.KeyCode</param>
        /// <returns>SharpDX.DirectInput.Key</returns>
        public static Key ToDirectInputKey(KeyCode keyCode)
        {
            // No inverse dictionary is kept for this direction. The forward cache is searched by
            // value, which scans every entry on each call.
            InitDirectInputKeyCache();
            // If no entry maps to keyCode, FirstOrDefault returns a default pair whose Key is the
            // zero value of the Key enum. If several DirectInput keys translate to the same
            // KeyCode, the first one the enumeration reaches is returned.
            return _directInputKeyCache.FirstOrDefault(kv => kv.Value == keyCode).Key;
        }

        /// <summary>
        /// Converts SharpDX.DirectInput.Key to UnityEngine.KeyCode.
        /// </summary>
        /// <param name="key">SharpDX.DirectInput.Key</param>
        /// <returns>>UnityEngine.KeyCode</returns>
        public static KeyCode FromDirectInputKey(Key key)
        {
            InitDirectInputKeyCache();

            // Keys left out of the cache because they translate to KeyCode.None return
            // KeyCode.None here.
            if (!_directInputKeyCache.ContainsKey(key))
            {
                return KeyCode.None;
            }

            return _directInputKeyCache[key];
        }

        private static void InitDirectInputKeyCache()
        {
            // Uses the same once-only lazy build as the virtual-key cache, guarded by its own
            // lock.
            lock (DirectInputKeyCacheLock)
            {
                if (_directInputKeyCache == null)
                {
                    // Each DirectInput Key becomes a dictionary key, with its translated KeyCode
                    // as the value. Keys whose translation is KeyCode.None (zero) are filtered
                    // out. If ConvertByString throws during the build, the exception reaches the
                    // caller and the field stays null, so the build runs again on the next call.
                    _directInputKeyCache = Enum.GetValues(typeof(Key)).Cast<Key>()
                        .Select(c => Tuple.Create(c, TranslateFromDirectInputKey(c)))
                        .Where(t => t.Item2 != 0)
                        .ToDictionary(t => t.Item1, t => t.Item2);
                }
            }
        }

        private static KeyCode TranslateFromDirectInputKey(Key key)
        {
            // Each key is translated in one of two ways. An explicit case is used where the two
            // enums name the key differently. ConvertByString is used where the member names match
            // apart from letter case.
            switch (key)
            {
                // Top row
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
                    // This relies on D1 to D9 being consecutive in Key and Alpha1 to Alpha9 in
                    // KeyCode. Key.D4 is three past D1, so it gives KeyCode.Alpha1 + 3, which is
                    // Alpha4. D0 is handled separately because the offset counts from D1.
                    return KeyCode.Alpha1 + ((int)key - (int)Key.D1);
                case Key.D0:
                    return KeyCode.Alpha0;
                case Key.Minus:
                case Key.Equals:
                    return ConvertByString(key);
                case Key.Back:
                    return KeyCode.Backspace;

                // Row 2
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
                    // Name matching covers this whole group. For example, Key.LeftBracket becomes
                    // the string LeftBracket, which parses to KeyCode.LeftBracket.
                    return ConvertByString(key);

                // Row 3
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
                    return ConvertByString(key);

                // Row 4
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
                    return ConvertByString(key);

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
                    // This and the other explicit cases cover keys whose member names differ
                    // between the two enums, where name parsing could not find a match.
                    return KeyCode.Numlock;
                case Key.ScrollLock:
                    return ConvertByString(key);

                case Key.NumberPad7:
                    // Number pad digits are mapped one by one rather than by an offset, so their
                    // order in Key does not matter.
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

                case Key.NumberPadEquals:
                    return KeyCode.KeypadEquals;
                case Key.NumberPadEnter:
                    return KeyCode.KeypadEnter;
                case Key.RightControl:
                    return ConvertByString(key);
                case Key.PrintScreen:
                    // The DirectInput and Unity names differ here, so the mapping is written out
                    // instead of parsed.
                    return KeyCode.Print;
                case Key.RightAlt:
                case Key.Pause:
                case Key.Home:
                    return ConvertByString(key);

                case Key.Up:
                    return KeyCode.UpArrow;
                case Key.PageUp:
                    return ConvertByString(key);

                case Key.Left:
                    return KeyCode.LeftArrow;

                case Key.Right:
                    return KeyCode.RightArrow;

                case Key.End:
                    return ConvertByString(key);

                case Key.Down:
                    return KeyCode.DownArrow;
                case Key.PageDown:
                case Key.Insert:
                case Key.Delete:
                    return ConvertByString(key);
                case Key.LeftWindowsKey:
                    return KeyCode.LeftWindows;
                case Key.RightWindowsKey:
                    return KeyCode.RightWindows;
                default:
                    // Any Key not listed above returns KeyCode.None. Such keys are then left out
                    // of the cache, and converting them gives KeyCode.None.
                    return KeyCode.None;
            }
        }

        private static KeyCode ConvertByString(Key key)
        {
            // Enum.Parse looks up the KeyCode member with the same name as the DirectInput key,
            // ignoring case. For example, Key.F11 becomes F11 and parses to KeyCode.F11. If no
            // such member exists it throws ArgumentException, so only keys whose names match may
            // be routed here.
            string name = key.ToString();
            return (KeyCode)Enum.Parse(typeof(KeyCode), name, ignoreCase: true);
        }
    }
}
