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
        /// The prompt, the captured key, its warning (shown by HasHotkeyWarning) and Apply, Unassign
        /// and Cancel, bound by name to HotkeyRelayViewModel.
        /// </summary>
        public HotkeyRelayView()
        {
            // Loads the XAML tree; the Border must exist before conventions apply.
            InitializeComponent();
        }
    }
}
