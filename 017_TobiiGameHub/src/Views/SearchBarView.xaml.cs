using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for SearchBarView.xaml
    /// </summary>
    public partial class SearchBarView : UserControl
    {
        /// <summary>
        /// The placeholder text and the search box, bound by name to SearchBarViewModel.
        /// </summary>
        public SearchBarView()
        {
            InitializeComponent();
        }
    }
}
