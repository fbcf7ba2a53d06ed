using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Asks to confirm deleting a profile.
    /// </summary>
    public partial class DeleteProfileConfirmationToastContentView : UserControl
    {
        public DeleteProfileConfirmationToastContentView()
        {
            InitializeComponent();
        }
    }
}
