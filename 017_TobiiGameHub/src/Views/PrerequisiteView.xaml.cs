using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for PrerequisiteView.xaml
    /// </summary>
    public partial class PrerequisiteView : UserControl
    {
        /// <summary>
        /// The missing-runtime message, and the Browse and Ok buttons, bound by name to view-model
        /// methods.
        /// </summary>
        public PrerequisiteView()
        {
            // Loads the XAML tree before Caliburn.Micro applies its conventions.
            InitializeComponent();
        }
    }
}
