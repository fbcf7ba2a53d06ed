/*
 * Contract for non-Expander children the Accordion opens and closes together.
 */
using System;

namespace Tobii.Branding.Controls.Accordion
{
    public interface IExpandable
    {
        bool IsExpanded { get; set; }
        event EventHandler<ExpandableEventArgs> IsExpandedChanged;
    }
}
