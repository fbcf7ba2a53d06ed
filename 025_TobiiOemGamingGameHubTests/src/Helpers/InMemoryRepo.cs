/*
 * Repository stub whose LoadAll returns exactly the sequence given to its constructor, or an empty
 * array when built without arguments.
 */
using System.Collections.Generic;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;

namespace Tobii.Oem.Gaming.GameHub.Tests.Helpers
{
    public class InMemoryRepo : ISupportedApplicationRepo
    {
        readonly IEnumerable<ISupportedApplication> _supportedApplications;
        public InMemoryRepo() : this(new ISupportedApplication[]{})
        {
            
        }

        public InMemoryRepo(IEnumerable<ISupportedApplication> supportedApplications)
        {
            _supportedApplications = supportedApplications;
        }

        /// <summary>
        /// Returns the stored enumerable itself. A lazy LINQ query passed in, such as a Select
        /// creating game stubs, runs again on every enumeration and builds new objects each time.
        /// </summary>
        public IEnumerable<ISupportedApplication> LoadAll()
        {
            return _supportedApplications;
        }
    }
}
