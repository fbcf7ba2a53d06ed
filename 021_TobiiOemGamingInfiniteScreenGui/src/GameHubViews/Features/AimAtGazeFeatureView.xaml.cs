using System.Windows.Controls;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.GameHubViews.Features
{
    public partial class AimAtGazeFeatureView : UserControl
    {
        public AimAtGazeFeatureView()
        {
            // Loads the XAML markup; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
