using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for ProfileListView.xaml
    /// </summary>
    public partial class ProfileListView : UserControl
    {
        /// <summary>
        /// The XAML holds only an empty Grid, so nothing is bound here.
        /// </summary>
        public ProfileListView()
        {
            // Loads the XAML tree; no named elements exist in it.
            InitializeComponent();
        }
    }
}
