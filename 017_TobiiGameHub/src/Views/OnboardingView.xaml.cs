using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for OnboardingView.xaml
    /// </summary>
    public partial class OnboardingView : UserControl
    {
        /// <summary>
        /// The agree and decline buttons sit inside EulaIsVisible and hide with it.
        /// </summary>
        public OnboardingView()
        {
            // Loads the XAML so the EULA buttons can bind to actions.
            InitializeComponent();
        }
    }
}
