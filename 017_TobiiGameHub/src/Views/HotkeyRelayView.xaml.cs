using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for HotkeyRelayView.xaml
    /// </summary>
    public partial class HotkeyRelayView : UserControl
    {
        /// <summary>
        /// The Border named HasHotkeyWarning binds its visibility to a view-model boolean.
        /// </summary>
        public HotkeyRelayView()
        {
            // Loads the XAML tree; the Border must exist before conventions apply.
            InitializeComponent();
        }
    }
}
