/*
 * Converts between mouse buttons and Unity key codes in both directions, using one mapping table
 * of five buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tobii.Oem.Gaming.Common.Input;
using UnityEngine;

namespace Tobii.Oem.Gaming.GameHub.Domain.Features
{
    public class MouseButtonToKeyCodeConverter
    {
        /// <summary>
        /// Both lookups are built from this table, so they stay in sync. A repeated button or key
        /// code would make ToDictionary throw when the class is first used.
        /// </summary>
        private static readonly Tuple<MouseButton, KeyCode>[] Mappings =
        {
            Tuple.Create(MouseButton.Left, KeyCode.Mouse0),
            Tuple.Create(MouseButton.Right, KeyCode.Mouse1),
            Tuple.Create(MouseButton.Middle, KeyCode.Mouse2),
            Tuple.Create(MouseButton.XButton1, KeyCode.Mouse3),
            Tuple.Create(MouseButton.XButton2, KeyCode.Mouse4),
        };

        private static readonly Dictionary<MouseButton, KeyCode> LookupA = Mappings.ToDictionary(t => t.Item1, t => t.Item2);

        private static readonly Dictionary<KeyCode, MouseButton> LookupB = Mappings.ToDictionary(t => t.Item2, t => t.Item1);

        public static KeyCode GetKeyCode(MouseButton button)
        {
            KeyCode code;
            if (LookupA.TryGetValue(button, out code))
            {
                return code;
            }
            return KeyCode.None;
        }

        /// <summary>
        /// Unmapped codes give default(MouseButton); the above-zero check in ToUnityKeyCode then
        /// turns that into -1.
        /// </summary>
        public static MouseButton GetButton(KeyCode code)
        {
            MouseButton button;
            if (LookupB.TryGetValue(code, out button))
            {
                return button;
            }
            return default(MouseButton);
        }
    }
}
