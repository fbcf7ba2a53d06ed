/*
 * Test double for the status reporter factory that returns null for every application and
 * presenter, so no status reporter is ever created.
 */
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ApplicationStatusCheck;

namespace Tobii.Oem.Gaming.GameHub.Tests.Helpers
{
    class ApplicationStatusReporterFactoryForTest : IApplicationStatusReporterFactory
    {
        public IApplicationStatusReporter CreateFromSupportedApplication(ISupportedApplication application,
            IStatusPresenter presenter)
        {
            return null;
        }
    }
}
