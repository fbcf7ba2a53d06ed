using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for HomeTabView.xaml
    /// </summary>
    public partial class HomeTabView : UserControl
    {
        /// <summary>
        /// The Grid named IsErrorVisible binds its visibility to a boolean property.
        /// </summary>
        public HomeTabView()
        {
            // Creates the FadeInCanvas and Reload elements before any binding occurs.
            InitializeComponent();
        }
    }
}
