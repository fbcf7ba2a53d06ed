/*
 * Reports whether the required VcRedist prerequisite is installed.
 */
namespace Tobii.GameHub.Domain.Utils
{
    public interface IPrerequisite
    {
        bool IsCorrectVcRedistInstalled();
    }
}
