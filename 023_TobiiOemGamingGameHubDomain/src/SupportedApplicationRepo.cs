/*
 * Builds the full application list from three sources: injected HID applications, Unity games
 * created from the entry assembly's directory, and the unsupported-applications provider. The last
 * two are built on the first LoadAll call and reused afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity;

namespace Tobii.Oem.Gaming.GameHub.Domain
{
    public class SupportedApplicationRepo : ISupportedApplicationRepo
    {
        private readonly IEnumerable<ISupportedApplication> _supportedHidApplications;
        private readonly IUnityGameListFactory _unityGameFactory;
        private readonly IUnsupportedApplicationsProvider _unsupportedApplicationsProvider;
        private readonly string _applicationDirectory;
        ICollection<ISupportedApplication> _supportedUnityApplications;
        ICollection<ISupportedApplication> _unsupportedApplications;

        public SupportedApplicationRepo(IEnumerable<ISupportedApplication> supportedHidApplications, IUnityGameListFactory unityGameFactory, IUnsupportedApplicationsProvider unsupportedApplicationsProvider)
        {
            _supportedHidApplications = supportedHidApplications;
            _unityGameFactory = unityGameFactory;
            _unsupportedApplicationsProvider = unsupportedApplicationsProvider;
            // The entry assembly's directory, which is handed to the Unity game factory.
            _applicationDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        }

        public IEnumerable<ISupportedApplication> LoadAll()
        {
            if (_supportedUnityApplications == null)
                _supportedUnityApplications = _unityGameFactory.CreateFrom(new DirectoryInfo(_applicationDirectory)).ToArray();

            if (_unsupportedApplications == null)
                _unsupportedApplications = _unsupportedApplicationsProvider.LoadAllAsync().Result.ToArray();

            // Returns a new array on each call, ordered as HID applications, then Unity games,
            // then unsupported applications.
            return _supportedHidApplications
                         .Concat(_supportedUnityApplications)
                         .Concat(_unsupportedApplications)
                         .ToArray();
        }
    }
}
