/*
 * Exception subclass with no state of its own; each constructor passes its arguments straight to
 * Exception.
 */
using System;

namespace Tobii.Oem.Gaming.SimConnectAdapter
{
    public class SimConnectException : Exception
    {
        public SimConnectException() : base() { }
        public SimConnectException(string message) : base(message) { }
        /// <summary>
        /// Private, so only code inside this class can attach an inner exception.
        /// </summary>
        private SimConnectException(string message, Exception innerException) : base(message, innerException) { }
    }
}
