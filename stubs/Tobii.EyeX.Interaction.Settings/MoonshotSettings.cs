// Stand-in for the settings host's settings module of the Moonshot edition.
namespace Tobii.EyeX.Interaction.Settings.Configuration.Moonshot
{
    public class MoonshotSettings
    {
    }
}
