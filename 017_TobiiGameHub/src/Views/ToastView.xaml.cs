using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// The current toast, shown while there is one.
    /// </summary>
    public partial class ToastView : UserControl
    {
        public ToastView()
        {
            InitializeComponent();
        }
    }
}
