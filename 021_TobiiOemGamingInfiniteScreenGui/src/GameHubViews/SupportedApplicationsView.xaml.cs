using System.Windows.Controls;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.GameHubViews
{
    public partial class SupportedApplicationsView : UserControl
    {
        public SupportedApplicationsView()
        {
            // Loads the XAML markup; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
