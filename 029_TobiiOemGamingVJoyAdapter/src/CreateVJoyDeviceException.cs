/*
 * Exception signalling that a virtual joystick device could not be set up; the parameterless
 * constructor supplies a default message, and the others forward a message, an inner exception or
 * serialized data to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Tobii.Oem.Gaming.VJoyAdapter
{
    [Serializable]
    public class CreateVJoyDeviceException : Exception
    {
        public CreateVJoyDeviceException() : base("Could not initialize vjoy")
        {
        }

        public CreateVJoyDeviceException(string message) : base(message)
        {
        }

        public CreateVJoyDeviceException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected CreateVJoyDeviceException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
