using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for GamesTabView.xaml
    /// </summary>
    public partial class GamesTabView : UserControl
    {
        /// <summary>
        /// Renaming any x:Name in the XAML breaks its convention binding silently.
        /// </summary>
        public GamesTabView()
        {
            // Builds the three-column layout and its named content controls and buttons.
            InitializeComponent();
        }
    }
}
