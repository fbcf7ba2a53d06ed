/*
 * Waits for the installed-applications repository to initialize, loads every application, starts
 * process monitoring on each SupportedApplication among them, and then completes the task returned
 * by WaitForDataInitializedAsync, which stays pending until Start has run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Tobii.Oem.Gaming.Common.Extensions;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;

namespace Tobii.Oem.Gaming.GameHub.Domain
{
    public class GameHub : IGameHub
    {
        private readonly ISupportedApplicationRepo _gameRepository;
        private readonly IInstalledApplicationsRepository _installedApplicationsRepository;
        /// <summary>
        /// Completed with a placeholder object, and TrySetResult keeps a repeated Start from
        /// throwing here.
        /// </summary>
        private readonly TaskCompletionSource<object> _initializedPromise;

        public GameHub(ISupportedApplicationRepo gameRepository, IInstalledApplicationsRepository installedApplicationsRepository)
        {
            _gameRepository = gameRepository;
            _installedApplicationsRepository = installedApplicationsRepository;
            _initializedPromise = new TaskCompletionSource<object>();
        }

        public IEnumerable<ISupportedApplication> SupportedApplications { get; private set; }

        public async void Start()
        {
            await _installedApplicationsRepository.InitializeAsync();
            SupportedApplications = _gameRepository.LoadAll();

            // Other ISupportedApplication types drop out at the as-cast, and
            // ActivateProcessMonitor is async void, so each application's settings may still be
            // loading when the task completes.
            SupportedApplications.Select(a => a as SupportedApplication)
                .Where(a => a != null)
                .ForEach(supportedApplication => supportedApplication.ActivateProcessMonitor());

            _initializedPromise.TrySetResult(new object());
        }

        public Task WaitForDataInitializedAsync()
        {
            return _initializedPromise.Task;
        }
    }
}
