using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Tobii.Oem.Gaming.GameHub.Domain;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Domain.Persistence;

namespace Tobii.Oem.Gaming.GameHub.Games
{
    /// <summary>
    /// The games listed without support from this application: title, web page and the features
    /// they offer on their own.
    /// </summary>
    public class HardcodedUnsupportedApllicationsProvider : IUnsupportedApplicationsProvider
    {
        /// <summary>
        /// Titles must be unique, because games are looked up by Title with Single and
        /// ToDictionary. Each web page must be an absolute URI, or new Uri throws while loading.
        /// </summary>
        private static readonly Tuple<string, string, string[]>[] Applications =
        {
            Tuple.Create("Assassin's Creed Origins", "https://games.example/assassins-creed-origins", new[] { "Extended View", "Aim at Gaze" }),
            Tuple.Create("Tom Clancy's The Division", "https://games.example/the-division", new[] { "Extended View", "Cover at Gaze" }),
            Tuple.Create("Deus Ex: Mankind Divided", "https://games.example/deus-ex-mankind-divided", new[] { "Extended View", "Clean UI" }),
        };

        private readonly ISettingsPersistence _settingsPersistence;
        private readonly IInstalledApplicationsRepository _installedApplicationsRepository;

        public HardcodedUnsupportedApllicationsProvider(ISettingsPersistence settingsPersistence, IInstalledApplicationsRepository installedApplicationsRepository)
        {
            _settingsPersistence = settingsPersistence;
            _installedApplicationsRepository = installedApplicationsRepository;
        }

        public Task<IEnumerable<ISupportedApplication>> LoadAllAsync()
        {
            // ToList runs the projection inside Task.Run. Every call therefore builds fresh
            // application objects off the caller's thread, and no work is left for later
            // enumeration.
            return Task.Run(() => Applications.Select(a =>
            {
                var application = new UnsupportedApplication(_settingsPersistence, _installedApplicationsRepository);
                application.Configure(a.Item1, new Uri(a.Item2), a.Item3);
                return (ISupportedApplication)application;
            }).ToList().AsEnumerable());
        }
    }
}
