using System;

namespace Tobii.Oem.Gaming.GameHub.Domain
{
    public class SupportedApplicationConfigurationException : Exception
    {
        public SupportedApplicationConfigurationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying failure as InnerException, so its stack trace survives.
        /// </summary>
        public SupportedApplicationConfigurationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
