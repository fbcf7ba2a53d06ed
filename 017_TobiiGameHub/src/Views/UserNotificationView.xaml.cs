using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// A notification: title, message and details.
    /// </summary>
    public partial class UserNotificationView : UserControl
    {
        public UserNotificationView()
        {
            InitializeComponent();
        }
    }
}
