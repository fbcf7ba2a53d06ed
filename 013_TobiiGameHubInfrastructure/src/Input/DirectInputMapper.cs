/*
 * Translates in both directions between zero-based DirectInput mouse button indices and
 * MouseButton values. Indices 0 to 4 map to Left, Right, Middle, XButton1 and XButton2.
 */
using System.Collections.Generic;
using SharpDX.XInput;
using Tobii.GameHub.Next.Core.Model;
using Vector2 = System.Numerics.Vector2;

namespace Tobii.GameHub.Infrastructure.Input
{
    internal static class DirectInputMapper
    {
        private static readonly IDictionary<int, MouseButton> ButtonIndexToMouseButtons;
        private static readonly IDictionary<MouseButton, int> MouseButtonsToButtonIndex;

        static DirectInputMapper()
        {
            ButtonIndexToMouseButtons = new Dictionary<int, MouseButton>
            {
                { 0, MouseButton.Left },
                { 1, MouseButton.Right },
                { 2, MouseButton.Middle },
                { 3, MouseButton.XButton1 },
                { 4, MouseButton.XButton2 }
            };

            // Built by inverting the forward table, so both directions stay consistent when an
            // entry is added there. A duplicate MouseButton value would make Add throw in the
            // static constructor.
            MouseButtonsToButtonIndex = new Dictionary<MouseButton, int>();
            
            foreach (var buttonIndexToMouseButton in ButtonIndexToMouseButtons)
            {
                MouseButtonsToButtonIndex.Add(buttonIndexToMouseButton.Value, buttonIndexToMouseButton.Key);
            }
        }

        /// <summary>
        /// Example: Right gives 1, while None or any button missing from the table gives -42.
        /// </summary>
        public static int MouseButtonToButtonIndex(MouseButton button)
        {
            if (MouseButtonsToButtonIndex.ContainsKey(button))
            {
                return MouseButtonsToButtonIndex[button];
            }

            return -42;
        }
        
        /// <summary>
        /// Inverse lookup, which the mouse calls once for each button index on every refresh.
        /// </summary>
        public static MouseButton ButtonIndexToMouseButton(int buttonIndex)
        {
            if (ButtonIndexToMouseButtons.ContainsKey(buttonIndex))
            {
                return ButtonIndexToMouseButtons[buttonIndex];
            }

            // Indices 5 and above, for example the extra buttons on an 8-button mouse, map to
            // None.
            return MouseButton.None;
        }
    }
}
