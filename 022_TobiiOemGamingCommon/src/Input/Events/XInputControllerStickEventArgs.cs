/*
 * Sealed event data holding a controller stick position as a Vector2, set at construction and
 * read-only afterwards.
 */
using System;
using Tobii.Common.Mathematics;

namespace Tobii.Oem.Gaming.Common.Input.Events
{
    public sealed class XInputControllerStickEventArgs : EventArgs
    {
        public Vector2 Position { get; private set; }

        public XInputControllerStickEventArgs(Vector2 position)
        {
            Position = position;
        }
    }
}
