/*
 * Holds nothing but construction; what the control shows and binds is set in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for ProfileSettingsDialogAdapterView.xaml
    /// </summary>
    public partial class ProfileSettingsDialogAdapterView : UserControl
    {
        public ProfileSettingsDialogAdapterView()
        {
            // Parses the compiled markup and assigns the control's named fields.
            InitializeComponent();
        }
    }
}
