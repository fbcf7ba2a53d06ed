/*
 * Code-behind for a user control that loads its XAML layout and, when an item is selected, passes
 * itself and the key "Games" to Navigate.SetTo.
 */
using System.Windows;
using System.Windows.Controls;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.Behaviors;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.PrototypeViews {
    /// <summary>
    /// Interaction logic for SupportedApplicationsView.xaml
    /// </summary>
    public partial class SupportedApplicationsView : UserControl {
        public SupportedApplicationsView() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Every selection sends the same fixed key; neither the sender nor the chosen item is read
        /// here.
        /// </summary>
        private void Items_OnSelected(object sender, RoutedEventArgs e) {
            Navigate.SetTo(this, "Games");
        }
    }
}
