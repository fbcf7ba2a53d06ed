/*
 * Carries the expanded state reported through IExpandable.IsExpandedChanged; the Accordion reacts
 * only when it is true.
 */
using System;

namespace Tobii.Branding.Controls.Accordion
{
    public class ExpandableEventArgs : EventArgs
    {
        public ExpandableEventArgs(bool isExpanded)
        {
            this.IsExpanded = isExpanded;
        }

        public bool IsExpanded { get; set; }
    }
}
