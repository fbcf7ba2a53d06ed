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
        /// The XAML holds only an empty Grid, with no named elements.
        /// </summary>
        public SearchBarView()
        {
            // Loads the XAML tree; nothing here is bound by convention.
            InitializeComponent();
        }
    }
}
