using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// A list of games; choosing one selects it.
    /// </summary>
    public partial class GameListView : UserControl
    {
        public GameListView()
        {
            InitializeComponent();
        }
    }
}
