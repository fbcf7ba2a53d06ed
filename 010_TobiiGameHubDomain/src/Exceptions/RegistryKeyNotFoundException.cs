/*
 * A serializable exception whose constructed messages begin with a fixed prefix, with any caller
 * text appended after a colon.
 */
using System;
using System.Runtime.Serialization;

namespace Tobii.GameHub.Domain.Exceptions
{
    [Serializable]
    public class RegistryKeyNotFoundException : Exception
    {
        private const string ExceptionMessage = "Registry key not found";

        public RegistryKeyNotFoundException() : base(ExceptionMessage)
        {
        }

        /// <summary>
        /// For example, the message "Software\X" becomes "Registry key not found: Software\X".
        /// </summary>
        public RegistryKeyNotFoundException(string message) : base($"{ExceptionMessage}: {message}")
        {
        }

        public RegistryKeyNotFoundException(string message, Exception innerException) : base(
            $"{ExceptionMessage}: {message}", innerException)
        {
        }

        /// <summary>
        /// Restores the stored message as serialized, without adding the prefix again.
        /// </summary>
        protected RegistryKeyNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
