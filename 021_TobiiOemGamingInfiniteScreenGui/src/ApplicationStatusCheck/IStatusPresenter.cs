using Tobii.Oem.Gaming.InfiniteScreen.Gui.Messages;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ApplicationStatusCheck
{
    /// <summary>
    /// Shows what a status reporter finds out about its application.
    /// </summary>
    public interface IStatusPresenter
    {
        void Handle(HidMapperReadyMessage message);
        void Handle(HidAppConfigurationFileReadyMessage message);
        void Handle(HidConfigurationNeededMessage message);
    }
}
