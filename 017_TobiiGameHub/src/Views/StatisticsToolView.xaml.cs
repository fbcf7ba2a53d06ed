using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// The metric publishers and handlers in use.
    /// </summary>
    public partial class StatisticsToolView : UserControl
    {
        public StatisticsToolView()
        {
            InitializeComponent();
        }
    }
}
