using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// A toast message.
    /// </summary>
    public partial class ToastContentView : UserControl
    {
        public ToastContentView()
        {
            // Loads the XAML markup; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
