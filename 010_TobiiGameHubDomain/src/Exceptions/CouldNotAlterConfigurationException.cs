/*
 * A serializable exception with the usual four constructors, each passing its message, inner
 * exception or serialized state straight to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Tobii.GameHub.Domain.Exceptions
{
    [Serializable]
    public class CouldNotAlterConfigurationException : Exception
    {
        public CouldNotAlterConfigurationException()
        {
        }

        public CouldNotAlterConfigurationException(string message) : base(message)
        {
        }

        public CouldNotAlterConfigurationException(string message, Exception innerException) : base(message,
            innerException)
        {
        }

        /// <summary>
        /// Used when the exception is rebuilt from serialized data; the base constructor restores
        /// its message and inner exception.
        /// </summary>
        protected CouldNotAlterConfigurationException(SerializationInfo info, StreamingContext context) : base(info,
            context)
        {
        }
    }
}
