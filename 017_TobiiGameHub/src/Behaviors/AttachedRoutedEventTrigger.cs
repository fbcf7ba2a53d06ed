/*
 * Lets a routed event, attached ones included, fire interactivity trigger actions. On attach it
 * finds the target FrameworkElement, which is either the associated object itself or, for a
 * Behavior, the element that behavior is attached to. It then registers a handler that passes each
 * raised event to the trigger's OnEvent.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace Tobii.GameHub.Behaviors
{
	public class AttachedRoutedEventTrigger : EventTriggerBase<DependencyObject>
	{
		private RoutedEvent _routedEvent;

		public AttachedRoutedEventTrigger()
		{
		}

		public RoutedEvent RoutedEvent
		{
			get => _routedEvent;
			set => _routedEvent = value;
		}

		protected override void OnAttached()
		{
			var behavior = AssociatedObject as Behavior;
			var associatedElement = AssociatedObject as FrameworkElement;

			if (behavior != null)
				associatedElement = ((IAttachedObject) behavior).AssociatedObject as FrameworkElement;

			if (associatedElement == null)
				throw new ArgumentException("Routed Event trigger can only be associated to framework elements");

			// The handler is added only here, so RoutedEvent must be set before attaching;
			// assigning it later registers nothing.
			if (RoutedEvent != null)
				associatedElement.AddHandler(RoutedEvent, new RoutedEventHandler(OnRoutedEvent));
		}

		void OnRoutedEvent(object sender, RoutedEventArgs args)
		{
			OnEvent(args);
		}

		protected override string GetEventName()
		{
			return RoutedEvent.Name;
		}
	}
}
