// Stand-in for the settings host's settings types: a constraint on a settings module or feature.
namespace Tobii.EyeX.Interaction.Settings.AvailabilityControl
{
    public interface IConstraint
    {
    }
}
