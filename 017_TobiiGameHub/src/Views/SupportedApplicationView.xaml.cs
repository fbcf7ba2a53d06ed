using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// A game page: about the game, its status and setup, profiles and feature settings.
    /// </summary>
    public partial class SupportedApplicationView : UserControl
    {
        public SupportedApplicationView()
        {
            InitializeComponent();
        }
    }
}
