/*
 * Code-behind whose only work is loading the layout declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for OnboardingFragmentsView.xaml
    /// </summary>
    public partial class OnboardingFragmentsView : UserControl
    {
        public OnboardingFragmentsView()
        {
            // Without this call the control would render empty.
            InitializeComponent();
        }
    }
}
