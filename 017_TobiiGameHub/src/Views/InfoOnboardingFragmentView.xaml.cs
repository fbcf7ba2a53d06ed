/*
 * An onboarding step defined in XAML; this class adds only construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for InfoOnboardingFragmentView.xaml
    /// </summary>
    public partial class InfoOnboardingFragmentView : UserControl
    {
        public InfoOnboardingFragmentView()
        {
            // Any code that touches named elements must run after this call.
            InitializeComponent();
        }
    }
}
