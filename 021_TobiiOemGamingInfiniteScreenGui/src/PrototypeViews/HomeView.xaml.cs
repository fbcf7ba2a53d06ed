using System.Windows.Controls;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.PrototypeViews
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeView : UserControl
    {
        /// <summary>
        /// Loads HomeView.xaml, which holds only an empty Grid.
        /// </summary>
        public HomeView()
        {
            this.InitializeComponent();
        }


    }
}
