/*
 * Picks and prepares the status reporter for a supported application. The application's runtime
 * type is reduced to a registration key, which is either SourceIntegrationSupportedApplication or
 * the class that derives directly from SupportedApplication. The reporter is then resolved from
 * the Autofac container under that key and given the application and presenter. Initialize is not
 * called here.
 */
using Autofac;
using Tobii.GameHub.Domain;
using Tobii.GameHub.Domain.Interfaces;

namespace Tobii.GameHub.ApplicationStatusCheck
{
    public class ApplicationStatusReporterFactory : IApplicationStatusReporterFactory
    {
        private readonly IComponentContext _container;

        public ApplicationStatusReporterFactory(IComponentContext container)
        {
            _container = container;
        }

        public IApplicationStatusReporter CreateFromSupportedApplication(ISupportedApplication application, IStatusPresenter presenter)
        {
            var applicationType = application.GetType();

            if (application is SourceIntegrationSupportedApplication)
            {
                applicationType = typeof(SourceIntegrationSupportedApplication);
            }
            else
            {
                // Walks up the hierarchy until the parent is SupportedApplication, so for C : B :
                // SupportedApplication the key becomes B. For a type outside that hierarchy the
                // walk ends at the root type.
                while ((applicationType?.BaseType != null && applicationType?.BaseType != typeof(SupportedApplication)))
                {
                    applicationType = (applicationType?.BaseType != null) ? applicationType.BaseType : null;
                }
            }

            if (applicationType == null)
            {
                // If after the while loop, it is not a SupportedApplication, something is wrong
                return null;
            }

            // The Type object itself is the key, so each reporter must be registered keyed by its
            // application class. If nothing is registered under the key, Autofac throws.
            var statusReporter = _container.ResolveKeyed<IApplicationStatusReporter>(applicationType);
            // On BaseApplicationStatusReporter<T> this setter casts with as, so an application
            // that is not a T is stored as null.
            statusReporter.Application = application;
            statusReporter.Presenter = presenter;

            return statusReporter;
        }
    }
}
