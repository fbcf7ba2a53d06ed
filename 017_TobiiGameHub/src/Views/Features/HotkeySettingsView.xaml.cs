using System.Windows.Controls;

namespace Tobii.GameHub.Views.Features
{
    /// <summary>
    /// A hotkey: what it does, the key assigned, and a button that captures a new one.
    /// </summary>
    public partial class HotkeySettingsView : UserControl
    {
        public HotkeySettingsView()
        {
            InitializeComponent();
        }
    }
}
