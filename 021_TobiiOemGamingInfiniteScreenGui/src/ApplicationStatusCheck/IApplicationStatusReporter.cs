/*
 * Contract for status reporters: set Application and Presenter, then call Initialize,
 * CheckApplicationStatus and Shutdown.
 */
using Supported = Tobii.Oem.Gaming.GameHub.Domain.Interfaces.ISupportedApplication;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ApplicationStatusCheck
{
    public interface IApplicationStatusReporter
    {
        Supported Application { get; set; }

        IStatusPresenter Presenter { get; set; }

        void Initialize();
        void CheckApplicationStatus();
        void Shutdown();
    }
}
