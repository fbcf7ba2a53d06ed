/*
 * Another onboarding step; everything visible is declared in its XAML markup, not here.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for InstallationOnboardingFragmentView.xaml
    /// </summary>
    public partial class InstallationOnboardingFragmentView : UserControl
    {
        /// <summary>
        /// This public parameterless constructor lets XAML markup create the control by type.
        /// </summary>
        public InstallationOnboardingFragmentView()
        {
            InitializeComponent();
        }
    }
}
