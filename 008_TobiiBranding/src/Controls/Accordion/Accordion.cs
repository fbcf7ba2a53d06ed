/*
 * Makes opening one child of this ItemsControl close all the others. On every collection change,
 * each item is checked, or its Content if the item is an AccordionItem. A WPF Expander child is
 * hooked to its Expanded event, and a child implementing IExpandable is hooked to
 * IsExpandedChanged. Each hooked child is kept in one of two lists, so its handler can be detached
 * when it leaves. When any tracked child opens, the handlers close every other child in both
 * lists.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Tobii.Branding.Controls.Accordion
{
    public class Accordion : ItemsControl
    {
        /// <summary>
        /// Expanders found among the items; an entry is removed when its item leaves, so no handler
        /// stays attached to a departed child.
        /// </summary>
        private readonly List<Expander> _expanders;

        /// <summary>
        /// Non-Expander children implementing IExpandable, tracked the same way as the Expanders.
        /// </summary>
        private readonly List<IExpandable> _customExpandables;

        public Accordion()
        {
            _expanders = new List<Expander>();
            _customExpandables = new List<IExpandable>();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Items that are not already AccordionItems are wrapped in one, which is why the
            // tracking code looks through AccordionItem.Content.
            return new AccordionItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is AccordionItem;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // A Reset supplies no OldItems, so every handler is detached and both lists are
            // rebuilt from the current Items.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var expander in _expanders)
                {
                    expander.Expanded -= this.OnExpanderExpanded;
                }

                foreach (var customExpandable in _customExpandables)
                {
                    customExpandable.IsExpandedChanged -= this.OnExpandableIsExpandedChanged;
                }

                _expanders.Clear();
                _customExpandables.Clear();

                foreach (var item in this.Items)
                {
                    // The wrapper's Content is checked, otherwise the item itself; a child that is
                    // both an Expander and an IExpandable is tracked only as an Expander.
                    var child = item is AccordionItem ai ? ai.Content : item;

                    if (child is Expander expander)
                    {
                        expander.Expanded += this.OnExpanderExpanded;

                        _expanders.Add(expander);
                    }
                    else if (child is IExpandable expandable)
                    {
                        expandable.IsExpandedChanged += this.OnExpandableIsExpandedChanged;

                        _customExpandables.Add(expandable);
                    }
                }
            }
            else
            {
                // Replace and Move list items in both OldItems and NewItems, and removal runs
                // first, so such items are detached and then attached again rather than subscribed
                // twice.
                if (e.OldItems != null)
                {
                    foreach (var item in e.OldItems)
                    {
                        var child = item is AccordionItem ai ? ai.Content : item;

                        if (child is Expander expander)
                        {
                            expander.Expanded -= this.OnExpanderExpanded;

                            _expanders.Remove(expander);
                        }
                        else if (child is IExpandable expandable)
                        {
                            expandable.IsExpandedChanged -= this.OnExpandableIsExpandedChanged;

                            _customExpandables.Remove(expandable);
                        }
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (var item in e.NewItems)
                    {
                        var child = item is AccordionItem ai ? ai.Content : item;

                        if (child is Expander expander)
                        {
                            expander.Expanded += this.OnExpanderExpanded;

                            _expanders.Add(expander);
                        }
                        else if (child is IExpandable expandable)
                        {
                            expandable.IsExpandedChanged += this.OnExpandableIsExpandedChanged;

                            _customExpandables.Add(expandable);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any Expander opening closes every custom expandable and every other Expander; closing an
        /// Expander raises Collapsed rather than Expanded, so this handler is not re-entered.
        /// </summary>
        private void OnExpanderExpanded(object sender, RoutedEventArgs e)
        {
            foreach (var expandable in _customExpandables)
            {
                expandable.IsExpanded = false;
            }

            // The sender is skipped so the Expander that just opened stays open.
            foreach (var expander in this._expanders.Where(i => i != sender))
            {
                expander.IsExpanded = false;
            }
        }

        private void OnExpandableIsExpandedChanged(object sender, ExpandableEventArgs e)
        {
            // Only openings act; any closing notification, including one the closes below may
            // raise, is ignored, which keeps the handlers from cascading.
            if (e.IsExpanded)
            {
                foreach (var customExpandable in this._customExpandables.Where(i => i != sender))
                {
                    customExpandable.IsExpanded = false;
                }

                foreach (var expander in this._expanders)
                {
                    expander.IsExpanded = false;
                }
            }
        }
    }
}
