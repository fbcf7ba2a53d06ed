using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for GameFilterListView.xaml
    /// </summary>
    public partial class GameFilterListView : UserControl
    {
        /// <summary>
        /// The XAML holds only an empty Grid, so no conventions apply here.
        /// </summary>
        public GameFilterListView()
        {
            // Loads the XAML tree; nothing in this view is named for binding.
            InitializeComponent();
        }
    }
}
