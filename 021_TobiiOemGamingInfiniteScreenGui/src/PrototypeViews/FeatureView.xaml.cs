using System.Windows.Controls;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.PrototypeViews {
    /// <summary>
    /// Interaction logic for FeatureView.xaml
    /// </summary>
    public partial class FeatureView : UserControl {
        /// <summary>
        /// Builds the checkbox and settings list declared in FeatureView.xaml; no other setup
        /// happens here.
        /// </summary>
        public FeatureView() {
            this.InitializeComponent();
        }
    }
}
