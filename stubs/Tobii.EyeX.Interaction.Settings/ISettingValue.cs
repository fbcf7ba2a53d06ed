// Stand-in for the settings host's settings types: a setting value a branding sets as default.
namespace Tobii.EyeX.Interaction.Settings.Branding
{
    public interface ISettingValue
    {
    }
}
