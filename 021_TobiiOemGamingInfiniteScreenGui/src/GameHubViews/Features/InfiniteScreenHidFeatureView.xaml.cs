using System.Windows.Controls;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.GameHubViews.Features
{
    public partial class InfiniteScreenHidFeatureView : UserControl
    {
        public InfiniteScreenHidFeatureView()
        {
            // Loads the XAML markup; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
