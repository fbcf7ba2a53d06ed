using System.Windows.Controls;

namespace Tobii.GameHub.Views.Features
{
    /// <summary>
    /// A feature with no settings of its own: title, description and its on/off switch.
    /// </summary>
    public partial class FeatureBaseView : UserControl
    {
        public FeatureBaseView()
        {
            InitializeComponent();
        }
    }
}
