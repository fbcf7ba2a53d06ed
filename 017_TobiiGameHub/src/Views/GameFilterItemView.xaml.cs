using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for GameFilterItemView.xaml
    /// </summary>
    public partial class GameFilterItemView : UserControl
    {
        /// <summary>
        /// One filter: its switch, its name and how many games it matches.
        /// </summary>
        public GameFilterItemView()
        {
            // Loads the XAML tree; keep this as the constructor's first step.
            InitializeComponent();
        }
    }
}
