using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// The tools, one tab each.
    /// </summary>
    public partial class GameHubToolsView : UserControl
    {
        public GameHubToolsView()
        {
            InitializeComponent();
        }
    }
}
