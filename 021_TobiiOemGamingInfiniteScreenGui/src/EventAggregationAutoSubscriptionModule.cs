/*
 * An Autofac module that subscribes each activated component implementing Caliburn.Micro's IHandle
 * to the container's IEventAggregator. AttachToComponentRegistration runs for every registration
 * in the registry, so the Activated hook covers all components.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui
{
    using Autofac;
    using Autofac.Core;

    using Caliburn.Micro;

    public class EventAggregationAutoSubscriptionModule : Module
    {
        protected override void AttachToComponentRegistration(IComponentRegistry componentRegistry, IComponentRegistration registration)
        {
            registration.Activated += OnComponentActivated;
        }

        private static void OnComponentActivated(object sender, ActivatedEventArgs<object> e)
        {
            if (e == null)
            {
                return;
            }

            var iHandle = e.Instance as IHandle;
            if (iHandle != null)
            {
                e.Context.Resolve<IEventAggregator>().Subscribe(iHandle);
            }
        }
    }
}
