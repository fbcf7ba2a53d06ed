namespace Tobii.Oem.Gaming.Common.Registry
{
    using System;

    using System.Runtime.Serialization;

    [Serializable]
    public class RegistryKeyNotFoundException : Exception
    {
        /// <summary>
        /// Every message starts with this text. The other constructors append ": " and the given
        /// message, so "HKLM\Foo" becomes "Registry key not found: HKLM\Foo". A null message leaves
        /// a trailing ": ".
        /// </summary>
        private const string ExceptionMessage = "Registry key not found";

        ///<summary>
        /// Initializes a new instance of the <see cref="RegistryKeyNotFoundException"/> class.
        ///</summary>
        public RegistryKeyNotFoundException() :
            base(ExceptionMessage) { }

        ///<summary>
        /// Initializes a new instance of the <see cref="RegistryKeyNotFoundException"/> class with a specified error message.
        ///</summary>
        ///
        ///<param name="message">The message that describes the error.</param>
        public RegistryKeyNotFoundException(string message) :
            base(ExceptionMessage + ": " + message) {}

        ///<summary>
        /// Initializes a new instance of the <see cref="RegistryKeyNotFoundException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        ///</summary>
        ///
        ///<param name="message">The error message that explains the reason for the exception.</param>
        ///<param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not null, the current exception is raised in a catch block that handles the inner exception.</param>
        public RegistryKeyNotFoundException(string message, Exception innerException) :
            base(ExceptionMessage + ": " + message, innerException) {}

        /// <summary>
        /// Serialization constructor: the message comes back exactly as stored, already prefixed,
        /// so the prefix is not added a second time.
        /// </summary>
        protected RegistryKeyNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
