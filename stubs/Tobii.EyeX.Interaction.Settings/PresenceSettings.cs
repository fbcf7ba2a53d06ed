// Stand-in for the settings host's settings modules for presence (what happens when the user looks away).
namespace Tobii.EyeX.Interaction.Settings.Configuration.Presence
{
    public class PresenceSettings
    {
    }

    public class TurnOffDisplaySettings
    {
    }

    public class SuspendWorkstationSettings
    {
    }
}
