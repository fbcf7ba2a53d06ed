/*
 * Declares a serializable exception type with no state of its own, exposing the standard message,
 * inner-exception and deserialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Tobii.Oem.Gaming.Common
{
    [Serializable]
    public class ApplicationVersionMonitorException : Exception
    {
        public ApplicationVersionMonitorException() { }
        public ApplicationVersionMonitorException(string message) : base(message) { }
        public ApplicationVersionMonitorException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Deserialization constructor; the base class restores all state, since this type adds
        /// none.
        /// </summary>
        protected ApplicationVersionMonitorException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
