/*
 * A settings view whose content and behaviour come wholly from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for GameHubSettingsView.xaml
    /// </summary>
    public partial class GameHubSettingsView : UserControl
    {
        public GameHubSettingsView()
        {
            // Builds the control tree from the compiled XAML.
            InitializeComponent();
        }
    }
}
