/*
 * A plain content wrapper the Accordion generates around items that are not already one.
 */
using System.Windows.Controls;

namespace Tobii.Branding.Controls.Accordion
{
    public class AccordionItem : ContentControl
    {
        public AccordionItem()
        {

        }
    }
}
