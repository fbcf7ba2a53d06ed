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
        /// The profile choice and its commands bind to the profile list view model.
        /// </summary>
        public ProfileListView()
        {
            // Loads the XAML tree; its bindings are explicit, not by name.
            InitializeComponent();
        }
    }
}
