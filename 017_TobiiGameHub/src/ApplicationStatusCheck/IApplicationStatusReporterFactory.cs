/*
 * Builds a status reporter bound to the given application and presenter, chosen by the
 * application's type.
 */
using Tobii.GameHub.Domain.Interfaces;

namespace Tobii.GameHub.ApplicationStatusCheck
{
    public interface IApplicationStatusReporterFactory
    {
        IApplicationStatusReporter CreateFromSupportedApplication(ISupportedApplication application, IStatusPresenter presenter);
    }
}
