/*
 * Code-behind for a user control whose constructor only loads its XAML layout through
 * InitializeComponent; it keeps no state and has no handlers.
 */
using System.Windows.Controls;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.PrototypeViews {
    /// <summary>
    /// Interaction logic for SupportedApplicationDetailedView.xaml
    /// </summary>
    public partial class SupportedApplicationDetailedView : UserControl {
        public SupportedApplicationDetailedView() {
            this.InitializeComponent();
        }
    }
}
