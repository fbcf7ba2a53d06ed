using System.Threading.Tasks;

namespace Tobii.Oem.Gaming.GameHub.Domain.Persistence
{
    public interface ISettingsPersistence
    {
        /// <summary>
        /// Keyed by game name. The tests show one settings.json per name folder.
        /// </summary>
        Task SaveAsync(string gameName, SupportedApplicationSettings gameSettings);

        Task<SupportedApplicationSettings> LoadAsync(string gameName);
    }
}
