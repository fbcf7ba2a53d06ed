using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for GameFilterListView.xaml
    /// </summary>
    public partial class GameFilterListView : UserControl
    {
        /// <summary>
        /// The list's header, expanded at first as the view model says, over its filter items.
        /// </summary>
        public GameFilterListView()
        {
            InitializeComponent();
        }
    }
}
