/*
 * Value snapshot of one virtual joystick's inputs: a device byte, signed int axis positions, and
 * unsigned words named for buttons and hats. Equality is value-based and field by field, centred
 * on the typed Equals. The object overload, == and != all route to it. GetHashCode folds the same
 * fields, so equal states hash alike.
 */
using System;

namespace Tobii.Oem.Gaming.VJoyAdapter
{
    public struct JoystickState
    {
        public byte Device { get; set; }
        public int Throttle { get; set; }
        public int Rudder { get; set; }
        public int Aileron { get; set; }
        public int AxisX { get; set; }
        public int AxisY { get; set; }
        public int AxisZ { get; set; }
        public int AxisXRot { get; set; }
        public int AxisYRot { get; set; }
        public int AxisZRot { get; set; }
        public int Slider { get; set; }
        public int Dial { get; set; }
        public int Wheel { get; set; }
        public int AxisSecondaryX { get; set; }
        public int AxisSecondaryY{ get; set; }
        public int AxisSecondaryZ { get; set; }
        public int AxisTertiaryX { get; set; }
        public int AxisTertiaryY { get; set; }
        public int AxisTertiaryZ{ get; set; }
        /// <summary>
        /// The button and hat words are uint; GetHashCode reinterprets them as int bit patterns, so
        /// they need no value range.
        /// </summary>
        public uint Buttons { get; set; }
        public uint Hats { get; set; }
        public uint HatsEx1 { get; set; }
        public uint HatsEx2 { get; set; }
        public uint HatsEx3 { get; set; }
        public uint ButtonsEx1 { get; set; }
        public uint ButtonsEx2 { get; set; }
        public uint ButtonsEx3 { get; set; }

        /// <summary>
        /// Compares all 27 properties with ==. A new property must be added both here and in
        /// GetHashCode, or two states that differ only in it will compare equal.
        /// </summary>
        public bool Equals(JoystickState other)
        {
            return Device == other.Device && Throttle == other.Throttle && Rudder == other.Rudder && Aileron == other.Aileron && AxisX == other.AxisX && AxisY == other.AxisY && AxisZ == other.AxisZ && AxisXRot == other.AxisXRot && AxisYRot == other.AxisYRot && AxisZRot == other.AxisZRot && Slider == other.Slider && Dial == other.Dial && Wheel == other.Wheel && AxisSecondaryX == other.AxisSecondaryX && AxisSecondaryY == other.AxisSecondaryY && AxisSecondaryZ == other.AxisSecondaryZ && AxisTertiaryX == other.AxisTertiaryX && AxisTertiaryY == other.AxisTertiaryY && AxisTertiaryZ == other.AxisTertiaryZ && Buttons == other.Buttons && Hats == other.Hats && HatsEx1 == other.HatsEx1 && HatsEx2 == other.HatsEx2 && HatsEx3 == other.HatsEx3 && ButtonsEx1 == other.ButtonsEx1 && ButtonsEx2 == other.ButtonsEx2 && ButtonsEx3 == other.ButtonsEx3;
        }

        public override bool Equals(object obj)
        {
            // A null reference never equals a struct value.
            if (ReferenceEquals(null, obj)) return false;
            // The type test rejects other types, including other boxed structs, before unboxing,
            // so the cast cannot throw.
            return obj is JoystickState && Equals((JoystickState) obj);
        }

        public static bool operator == (JoystickState a, JoystickState b)
        {
            // Calls the typed Equals directly, so comparing with == does not box either operand.
            return a.Equals(b);
        }

        public static bool operator != (JoystickState a, JoystickState b)
        {
            // Defined as the negation of ==, so the two operators can never disagree.
            return !(a == b);
        }

        public override int GetHashCode()
        {
            // Lets the repeated multiply by 397 wrap on overflow instead of throwing when the
            // build checks arithmetic.
            unchecked
            {
                // Seeds the hash from Device; a byte hashes to its own value.
                var hashCode = Device.GetHashCode();
                // Each step multiplies the running hash by 397 and XORs in the next field. For
                // example, Device 1 and Throttle 5 give 397 ^ 5 = 392.
                hashCode = (hashCode*397) ^ Throttle;
                hashCode = (hashCode*397) ^ Rudder;
                hashCode = (hashCode*397) ^ Aileron;
                hashCode = (hashCode*397) ^ AxisX;
                hashCode = (hashCode*397) ^ AxisY;
                hashCode = (hashCode*397) ^ AxisZ;
                hashCode = (hashCode*397) ^ AxisXRot;
                hashCode = (hashCode*397) ^ AxisYRot;
                hashCode = (hashCode*397) ^ AxisZRot;
                hashCode = (hashCode*397) ^ Slider;
                hashCode = (hashCode*397) ^ Dial;
                hashCode = (hashCode*397) ^ Wheel;
                hashCode = (hashCode*397) ^ AxisSecondaryX;
                hashCode = (hashCode*397) ^ AxisSecondaryY;
                hashCode = (hashCode*397) ^ AxisSecondaryZ;
                hashCode = (hashCode*397) ^ AxisTertiaryX;
                hashCode = (hashCode*397) ^ AxisTertiaryY;
                hashCode = (hashCode*397) ^ AxisTertiaryZ;
                // The unchecked cast keeps the bits, so a uint of 0xFFFFFFFF becomes -1 rather
                // than overflowing.
                hashCode = (hashCode*397) ^ (int) Buttons;
                hashCode = (hashCode*397) ^ (int) Hats;
                hashCode = (hashCode*397) ^ (int) HatsEx1;
                hashCode = (hashCode*397) ^ (int) HatsEx2;
                hashCode = (hashCode*397) ^ (int) HatsEx3;
                hashCode = (hashCode*397) ^ (int) ButtonsEx1;
                hashCode = (hashCode*397) ^ (int) ButtonsEx2;
                hashCode = (hashCode*397) ^ (int) ButtonsEx3;
                return hashCode;
            }
        }
    }
}
