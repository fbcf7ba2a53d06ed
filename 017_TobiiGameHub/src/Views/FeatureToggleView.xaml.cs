using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// One feature toggle: its name, state and the appSettings line that sets it.
    /// </summary>
    public partial class FeatureToggleView : UserControl
    {
        public FeatureToggleView()
        {
            InitializeComponent();
        }
    }
}
