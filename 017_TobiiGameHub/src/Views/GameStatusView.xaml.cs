using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for GameStatusView.xaml
    /// </summary>
    public partial class GameStatusView : UserControl
    {
        /// <summary>
        /// The BrowseForGame and Setup buttons bind by name to view-model methods.
        /// </summary>
        public GameStatusView()
        {
            // Loads the XAML; renaming either button in it breaks its action.
            InitializeComponent();
        }

    }
}
