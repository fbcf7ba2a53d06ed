/*
 * Registers the supported game integrations with Autofac. Eleven game types are registered under
 * SupportedHidApplication and StarCitizen under SourceIntegrationSupportedApplication, each with
 * one instance per lifetime scope. SupportedApplicationsRepository is registered once for the
 * whole container, under all its interfaces and its own type.
 */
using Autofac;
using Tobii.GameHub.Domain;
using Tobii.GameHub.Domain.SupportedHid;
using Tobii.GameHub.Games.SupportedApplications;

namespace Tobii.GameHub.Games
{
    public class AutofacModule : Module
    {
        protected override void Load(ContainerBuilder containerBuilder)
        {
            // InstancePerLifetimeScope means each scope gets its own instance of the game type,
            // which is then shared by everything resolved in that scope.
            containerBuilder.RegisterType<Arma2>().As<SupportedHidApplication>().InstancePerLifetimeScope();
            containerBuilder.RegisterType<Arma2OperationArrowhead>().As<SupportedHidApplication>().InstancePerLifetimeScope();
            containerBuilder.RegisterType<Arma3>().As<SupportedHidApplication>().InstancePerLifetimeScope();
            containerBuilder.RegisterType<IronfrontLiberation1944>().As<SupportedHidApplication>().InstancePerLifetimeScope();
            containerBuilder.RegisterType<TakeOnHelicopters>().As<SupportedHidApplication>().InstancePerLifetimeScope();
            containerBuilder.RegisterType<DcsWorld>().As<SupportedHidApplication>().InstancePerLifetimeScope();
            containerBuilder.RegisterType<EliteDangerous>().As<SupportedHidApplication>().InstancePerLifetimeScope();
            containerBuilder.RegisterType<FlightSimulatorX>().As<SupportedHidApplication>().InstancePerLifetimeScope();
            containerBuilder.RegisterType<Prepar3D>().As<SupportedHidApplication>().InstancePerLifetimeScope();
            containerBuilder.RegisterType<XPlane11>().As<SupportedHidApplication>().InstancePerLifetimeScope();
            containerBuilder.RegisterType<XPlane12>().As<SupportedHidApplication>().InstancePerLifetimeScope();
            // StarCitizen is registered under a different service type, so it is not returned when
            // SupportedHidApplication registrations are resolved.
            containerBuilder.RegisterType<StarCitizen>().As<SourceIntegrationSupportedApplication>().InstancePerLifetimeScope();
            // SingleInstance means one shared repository for the container's whole life, reachable
            // by its own type or by any interface it implements.
            containerBuilder.RegisterType<SupportedApplicationsRepository>().AsImplementedInterfaces().AsSelf().SingleInstance();
        }
    }
}
