/*
 * Panel behavior that collapses the panel's other direct child Expanders when one is expanded. It
 * handles the routed Expander.ExpandedEvent on the panel itself, so expansions bubbling up from
 * below reach it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Tobii.GameHub.Behaviors
{
    public class SingleExpandedExpanderBehavior : Behavior<Panel>
    {
        /// <summary>
        /// The delegate is kept in a field so that RemoveHandler gets the same instance that
        /// AddHandler registered.
        /// </summary>
        private readonly RoutedEventHandler _handler;
        public SingleExpandedExpanderBehavior()
        {
            _handler = CollapseAllOtherExpanders;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.AddHandler(Expander.ExpandedEvent, _handler);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.RemoveHandler(Expander.ExpandedEvent, _handler);
        }

        private void CollapseAllOtherExpanders(object sender, RoutedEventArgs e)
        {
            // Select runs lazily, so it is the empty foreach that actually sets IsExpanded false
            // on each child other than e.Source, the expander that raised the event.
            var result = (sender as Panel)?.Children.OfType<Expander>().Where(ex => ex != e.Source).Select(i => i.IsExpanded = false);
            foreach (var _ in result)
            {
            }
        }
    }
}
