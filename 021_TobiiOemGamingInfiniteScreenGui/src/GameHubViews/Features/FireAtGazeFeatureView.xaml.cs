using System.Windows.Controls;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.GameHubViews.Features
{
    public partial class FireAtGazeFeatureView : UserControl
    {
        public FireAtGazeFeatureView()
        {
            // Loads the XAML markup; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
