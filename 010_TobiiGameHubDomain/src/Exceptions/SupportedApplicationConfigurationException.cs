/*
 * A serializable exception with the usual four constructors, forwarding the message, inner
 * exception or serialized state unchanged to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Tobii.GameHub.Domain.Exceptions
{
    [Serializable]
    public class SupportedApplicationConfigurationException : Exception
    {
        /// <summary>
        /// With no message given, Exception supplies its own default text.
        /// </summary>
        public SupportedApplicationConfigurationException()
        {
        }

        public SupportedApplicationConfigurationException(string message) : base(message)
        {
        }

        public SupportedApplicationConfigurationException(string message, Exception innerException) : base(message,
            innerException)
        {
        }

        protected SupportedApplicationConfigurationException(SerializationInfo info, StreamingContext context) : base(
            info, context)
        {
        }
    }
}
