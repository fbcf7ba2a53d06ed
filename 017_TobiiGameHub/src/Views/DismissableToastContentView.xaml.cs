using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// A toast message that can be dismissed.
    /// </summary>
    public partial class DismissableToastContentView : UserControl
    {
        public DismissableToastContentView()
        {
            InitializeComponent();
        }
    }
}
