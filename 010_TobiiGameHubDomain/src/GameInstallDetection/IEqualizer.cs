/*
 * Maps an input to a processed output of the same type.
 */
namespace Tobii.GameHub.Domain.GameInstallDetection
{
    public interface IEqualizer<T>
    {
        T Process(T input);
    }
}
