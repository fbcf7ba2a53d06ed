using System.Windows.Controls;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.GameHubViews
{
    public partial class HelpView : UserControl
    {
        public HelpView()
        {
            // Loads the XAML markup; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
