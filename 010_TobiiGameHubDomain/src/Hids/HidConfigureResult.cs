/*
 * Possible results of IHid.Configure, including the case where no configuration was needed.
 */
namespace Tobii.GameHub.Domain.Hids
{
    public enum HidConfigureResult
    {
        Success,
        VcRedistMissing,
        Failed,
        ConfigurationNotRequired,
    }
}
