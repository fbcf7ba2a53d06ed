using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for EulaOnboardingFragmentView.xaml
    /// </summary>
    public partial class EulaOnboardingFragmentView : UserControl
    {
        /// <summary>
        /// The licence text, Agree and Decline (shown by ShowAcceptDecline, so not once accepted)
        /// and Close, which stays visible.
        /// </summary>
        public EulaOnboardingFragmentView()
        {
            // Loads the XAML; all three buttons must exist before Caliburn.Micro binds them.
            InitializeComponent();
        }
    }
}
