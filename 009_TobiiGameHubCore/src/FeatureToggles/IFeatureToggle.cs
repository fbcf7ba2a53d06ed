/*
 * Read-only on/off flag that FeatureToggle and its subclasses expose.
 */
namespace Tobii.GameHub.Core.FeatureToggles
{
    public interface IFeatureToggle
    {
        bool Enabled { get; }
    }
}
