using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for GameStatusView.xaml
    /// </summary>
    public partial class GameStatusView : UserControl
    {
        /// <summary>
        /// The browse and setup buttons, the setup description, progress and error, and the
        /// configuration, Unity and note messages, each shown as the view model says.
        /// </summary>
        public GameStatusView()
        {
            // Loads the XAML; renaming either button in it breaks its action.
            InitializeComponent();
        }

    }
}
