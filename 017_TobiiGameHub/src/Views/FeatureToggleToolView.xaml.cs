using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Lists every feature toggle and how to set it in the app configuration.
    /// </summary>
    public partial class FeatureToggleToolView : UserControl
    {
        public FeatureToggleToolView()
        {
            InitializeComponent();
        }
    }
}
