using Tobii.Oem.Gaming.GameHub.Domain;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity;
using Supported = Tobii.Oem.Gaming.GameHub.Domain.Interfaces.ISupportedApplication;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ApplicationStatusCheck
{
    /// <summary>
    /// HID games get the HID reporter, Unity games the Unity one; any other application reports
    /// nothing.
    /// </summary>
    public class ApplicationStatusReporterFactory : IApplicationStatusReporterFactory
    {
        public IApplicationStatusReporter CreateFromSupportedApplication(Supported application, IStatusPresenter presenter)
        {
            IApplicationStatusReporter statusReporter;
            // The first matching type wins; any other application, null included, gets the
            // unsupported reporter.
            if (application is SupportedHidApplication)
            {
                statusReporter = new HidApplicationStatusReporter();
            }
            else if (application is SupportedUnityApplication)
            {
                statusReporter = new UnityApplicationStatusReporter();
            }
            else
            {
                statusReporter = new UnsupportedApplicationStatusReporter();
            }

            // Every reporter gets the application and the presenter before it is returned.
            statusReporter.Application = application;
            statusReporter.Presenter = presenter;
            return statusReporter;
        }
    }
}
