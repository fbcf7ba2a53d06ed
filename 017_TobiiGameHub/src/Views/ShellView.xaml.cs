using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// The main window's content: tab buttons, tracker banners, the active tab, and the onboarding
    /// and notification overlays, each bound by name to ShellViewModel.
    /// </summary>
    public partial class ShellView : UserControl
    {
        public ShellView()
        {
            InitializeComponent();
        }
    }
}
