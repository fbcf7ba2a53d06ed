/*
 * Code-behind for the main window: after the constructor loads the XAML layout, two click handlers
 * hand this window and a fixed key, "Home" or "Settings", to Navigate.SetTo.
 */
using System.Windows;
using System.Windows.Controls;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.Behaviors;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.PrototypeViews {
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window {
        public MainView() {
            this.InitializeComponent();
        }

        /// <summary>
        /// The games action sends the key "Home", not "Games"; sender and event data are ignored.
        /// </summary>
        private void NavigateToGames_Clicked(object sender, RoutedEventArgs e) {
            Navigate.SetTo(this, "Home");
        }

        private void NavigateToSettings_Clicked(object sender, RoutedEventArgs e) {
            Navigate.SetTo(this, "Settings");
        }
    }
}
