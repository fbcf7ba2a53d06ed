using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for ProfileSettingsView.xaml
    /// </summary>
    public partial class ProfileSettingsView : UserControl
    {
        /// <summary>
        /// The ProfileNameEdit TextBox binds two-way by name to a string property.
        /// </summary>
        public ProfileSettingsView()
        {
            // Loads the XAML; the TextBox must exist before binding runs.
            InitializeComponent();
        }
    }
}
