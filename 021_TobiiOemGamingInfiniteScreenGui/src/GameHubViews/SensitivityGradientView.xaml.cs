using System.Windows.Controls;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.GameHubViews
{
    public partial class SensitivityGradientView : UserControl
    {
        public SensitivityGradientView()
        {
            // Loads the XAML markup; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
