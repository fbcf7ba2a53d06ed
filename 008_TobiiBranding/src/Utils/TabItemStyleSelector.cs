/*
 * Chooses a TabItem style by the tab's position in its TabControl: only tab, first, last or
 * middle. Each specific style falls back to DefaultTabStyle when it is not set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Linq;


namespace Tobii.Branding.Utils
{
    public class TabItemStyleSelector : StyleSelector
    {
        public Style SingleTabStyle { get; set; }
        public Style FirstTabStyle { get; set; }
        public Style LastTabStyle { get; set; }
        public Style DefaultTabStyle { get; set; }
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // The selector applies only when the items themselves are TabItem objects; data-bound
            // items always get DefaultTabStyle.
            var tabItem = item as TabItem;
            if (tabItem == null)
            {
                return DefaultTabStyle;
            }

            var tabControl = ItemsControl.ItemsControlFromItemContainer(container) as TabControl;
            if (tabControl == null)
            {
                return DefaultTabStyle;
            }


            // The count includes every item, not only TabItems, so a single non-TabItem item
            // cannot reach this branch.
            if (tabControl.Items.Count == 1)
            {
                return SingleTabStyle ?? DefaultTabStyle;
            }

            var items = tabControl.Items.OfType<TabItem>();

            if (tabItem == items.FirstOrDefault())
            {
                return FirstTabStyle ?? DefaultTabStyle;
            }

            // Tabs that are neither first nor last fall through to DefaultTabStyle.
            if (tabItem == items.LastOrDefault())
            {
                return LastTabStyle ?? DefaultTabStyle;
            }


            return DefaultTabStyle;
        }
    }
}
