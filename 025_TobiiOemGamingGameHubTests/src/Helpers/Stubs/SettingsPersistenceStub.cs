/*
 * Settings persistence that neither reads nor writes: both methods return null rather than a Task
 * object, so nothing is ever loaded or saved.
 */
using System.Threading.Tasks;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Domain.Persistence;

namespace Tobii.Oem.Gaming.GameHub.Tests.Helpers.Stubs
{
    public class SettingsPersistenceStub : ISettingsPersistence
    {
        public Task<SupportedApplicationSettings> LoadAsync(string gameName)
        {
            return null;
        }

        public Task SaveAsync(string gameName, SupportedApplicationSettings gameSettings)
        {
            return null;
        }
    }
}
