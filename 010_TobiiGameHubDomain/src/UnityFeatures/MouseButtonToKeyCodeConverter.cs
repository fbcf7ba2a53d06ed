/*
 * Converts between MouseButton values and Unity's Mouse0 to Mouse4 key codes in both directions,
 * using two dictionaries built once from a single five-entry table.
 */
using System.Collections.Generic;
using System.Linq;
using Tobii.GameHub.Next.Core.Model;
using UnityEngine;

namespace Tobii.GameHub.Domain.UnityFeatures
{
    public class MouseButtonToKeyCodeConverter
    {
        /// <summary>
        /// Left, Right, Middle, XButton1 and XButton2 map in order to Mouse0 through Mouse4, so
        /// XButton1 gives Mouse3 and Mouse3 gives back XButton1. Each button and each key code may
        /// appear only once, because ToDictionary throws on a duplicate key while the static fields
        /// are initialized.
        /// </summary>
        private static readonly (MouseButton mouseButton, KeyCode unityKeyCode)[] Mappings = new[] 
        {
            (mouseButton: MouseButton.Left, unityKeyCode: KeyCode.Mouse0),
            (mouseButton: MouseButton.Right, unityKeyCode: KeyCode.Mouse1),
            (mouseButton: MouseButton.Middle, unityKeyCode: KeyCode.Mouse2),
            (mouseButton: MouseButton.XButton1, unityKeyCode: KeyCode.Mouse3),
            (mouseButton: MouseButton.XButton2, unityKeyCode: KeyCode.Mouse4),
        };

        private static readonly Dictionary<MouseButton, KeyCode> KeyCodeByButton = Mappings.ToDictionary(t => t.mouseButton, t => t.unityKeyCode);
        private static readonly Dictionary<KeyCode, MouseButton> ButtonByKeyCode = Mappings.ToDictionary(t => t.unityKeyCode, t => t.mouseButton);

        public static KeyCode GetKeyCode(MouseButton button)
        {
            if (KeyCodeByButton.TryGetValue(button, out var key))
            {
                return key;
            }

            // Any button not in the table, MouseButton.None included, falls back to KeyCode.None.
            return KeyCode.None;
        }

        /// <summary>
        /// Returns MouseButton.None for any key code that is not one of the five mouse key
        /// codes.
        /// </summary>
        public static MouseButton GetButton(KeyCode code)
        {
            if (ButtonByKeyCode.TryGetValue(code, out var button))
            {
                return button;
            }

            return MouseButton.None;
        }
    }
}
