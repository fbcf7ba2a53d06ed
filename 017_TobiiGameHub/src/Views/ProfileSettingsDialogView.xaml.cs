using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for ProfileSettingsDialogView.xaml
    /// </summary>
    public partial class ProfileSettingsDialogView : UserControl
    {
        /// <summary>
        /// The ProfileNameEdit TextBox binds two-way to the dialog's profile Name.
        /// </summary>
        public ProfileSettingsDialogView()
        {
            // Loads the XAML; the TextBox must exist before binding runs.
            InitializeComponent();
        }
    }
}
