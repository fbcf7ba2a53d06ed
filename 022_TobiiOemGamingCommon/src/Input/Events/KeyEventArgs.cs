/*
 * Sealed event data carrying one SharpDX DirectInput Key, fixed at construction.
 */
using System;
using SharpDX.DirectInput;

namespace Tobii.Oem.Gaming.Common.Input.Events
{
    public sealed class KeyEventArgs : EventArgs
    {
        public Key Key { get; private set; }

        public KeyEventArgs(Key key)
        {
            Key = key;
        }
    }
}
