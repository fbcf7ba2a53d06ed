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
        /// Close lies outside the EulaIsVisible grid, so it stays visible when that grid hides.
        /// </summary>
        public EulaOnboardingFragmentView()
        {
            // Loads the XAML; all three buttons must exist before Caliburn.Micro binds them.
            InitializeComponent();
        }
    }
}
