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
        /// The XAML holds only an empty Grid, so no named element gets bound.
        /// </summary>
        public GameFilterItemView()
        {
            // Loads the XAML tree; keep this as the constructor's first step.
            InitializeComponent();
        }
    }
}
