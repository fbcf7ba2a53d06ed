/*
 * Declares plain data classes with only settable auto-properties and no logic; two have no
 * members, so their type alone carries the meaning.
 */
using System;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.Messages
{
    public class HomePageReadyMessage
    {
        public string Body { get; set; }
    }

    public class ConfigureHidMapperBlockingHidMessage
    {
    }

    public class DeactivateMessage
    {
    }

    public class HidAppConfigurationFileReadyMessage
    {
        public bool IsReady { get; set; }
        public string Text { get; set; }
    }

    public class HidConfigurationNeededMessage
    {
        public bool IsNeeded { get; set; }
        public string FailedAttemptTest { get; set; }
    }

    public class HidMapperReadyMessage
    {
        /// <summary>
        /// IsReady starts false and the reference properties below start null until a caller sets
        /// them.
        /// </summary>
        public bool IsReady { get; set; }
        public string Text { get; set; }
        public Uri HelpUrl { get; set; }
        public string ConfigureHidDescription { get; set; }
        public string ConfigureButtonTitle { get; set; }
    }

    public class GameSettingsChangedMessage
    {
        /// <summary>
        /// Typed as an interface, so any implementation fits; stays null unless assigned.
        /// </summary>
        public Tobii.Oem.Gaming.GameHub.Domain.Interfaces.ISupportedApplication Game { get; set; }
    }
}
