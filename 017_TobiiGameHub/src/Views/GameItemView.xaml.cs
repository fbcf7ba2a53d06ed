using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// One game in a list: cover, title, genre, and whether it is installed or running.
    /// </summary>
    public partial class GameItemView : UserControl
    {
        public GameItemView()
        {
            InitializeComponent();
        }
    }
}
