/*
 * Contract that builds a status reporter from a supported application and a presenter.
 */
using Supported = Tobii.Oem.Gaming.GameHub.Domain.Interfaces.ISupportedApplication;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ApplicationStatusCheck
{
    public interface IApplicationStatusReporterFactory
    {
        IApplicationStatusReporter CreateFromSupportedApplication(Supported application, IStatusPresenter presenter);
    }
}
