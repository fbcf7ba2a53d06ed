using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// The sort order of the game gallery.
    /// </summary>
    public partial class SortListView : UserControl
    {
        public SortListView()
        {
            InitializeComponent();
        }
    }
}
