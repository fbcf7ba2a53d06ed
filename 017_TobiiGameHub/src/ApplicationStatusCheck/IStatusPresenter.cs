using Caliburn.Micro;
using Tobii.GameHub.Messages;

namespace Tobii.GameHub.ApplicationStatusCheck
{
    /// <summary>
    /// Shows what a status reporter finds for one game; the reporter calls it directly.
    /// </summary>
    public interface IStatusPresenter :
        IHandle<HidMapperReadyMessage>,
        IHandle<HidAppConfigurationFileReadyMessage>,
        IHandle<HidConfigurationNeededMessage>
    {
    }
}
