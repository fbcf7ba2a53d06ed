/*
 * Writes each log entry to the console as one line with local time, severity name and message. The
 * exception overload adds a second line that holds only the exception's message.
 */
using System;
using Tobii.Gaming.Common.Net.Abstractions;

namespace Tobii.Gaming.Common.Net
{
    public class StandardOutputLogger : ILogger
    {

        public void Write(LogEntrySeverity logEntrySeverity, string message)
        {
            Console.Out.WriteLine(string.Format("{0} [{1}] {2}", DateTime.Now, logEntrySeverity, message));
        }

        public void Write(LogEntrySeverity logEntrySeverity, Exception exception, string message)
        {
            Console.Out.WriteLine(string.Format("{0} [{1}] {2}", DateTime.Now, logEntrySeverity, message));
            // A null exception throws here, after the first line has been written.
            Console.Out.WriteLine(exception.Message);
        }
    }
}
