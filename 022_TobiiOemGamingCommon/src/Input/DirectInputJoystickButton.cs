/*
 * A serializable value that identifies one button on one DirectInput joystick by device GUID,
 * device name and button number. Its properties are read-only, and equality and hashing use all
 * three fields.
 */
using System;
using System.Runtime.Serialization;

namespace Tobii.Oem.Gaming.Common.Input
{
	/// <summary>
	/// The DataContract and DataMember names fix the serialized element names, so they do not
	/// depend on the private field names.
	/// </summary>
	[DataContract(Namespace = "Tobii", Name = "DirectInputJoystickButton")]
	public struct DirectInputJoystickButton
	{
		[DataMember(Name = "JoystickId")]
		private Guid _joystickId;

		[DataMember(Name = "JoystickName")]
		private string _joystickName;

		[DataMember(Name = "Button")]
		private int _button;

		public Guid JoystickId => _joystickId;

		public string JoystickName => _joystickName;

		public int Button => _button;

		public DirectInputJoystickButton(Guid joystickId, string joystickName, int button)
		{
			_joystickId = joystickId;
			_joystickName = joystickName;
			_button = button;
		}

		public bool Equals(DirectInputJoystickButton other)
		{
			// The name check uses string ==, which is ordinal and case-sensitive, and two null
			// names count as equal.
			return JoystickId == other.JoystickId && JoystickName == other.JoystickName && Button == other.Button;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			return obj is DirectInputJoystickButton && Equals((DirectInputJoystickButton)obj);
		}

		public static bool operator ==(DirectInputJoystickButton a, DirectInputJoystickButton b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(DirectInputJoystickButton a, DirectInputJoystickButton b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			// Each step multiplies by 397 before the XOR, so fields are mixed rather than simply
			// combined. A null name adds 0, which agrees with Equals treating two nulls as equal.
			return (JoystickId.GetHashCode() * 397 ^ (JoystickName != null ? JoystickName.GetHashCode() : 0)) * 397 ^ Button;
		}
	}
}
