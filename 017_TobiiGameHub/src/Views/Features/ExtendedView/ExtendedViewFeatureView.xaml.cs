using System.Windows.Controls;
 
namespace Tobii.GameHub.Views.Features.ExtendedView
{
    /// <summary>
    /// Interaction logic for ExtendedViewFeatureView.xaml
    /// </summary>
    public partial class ExtendedViewFeatureView : UserControl
    {
        public ExtendedViewFeatureView()
        {
            // The feature's switch, title and description, then the gaze, head and controls
            // sections in that order.
            InitializeComponent();
        }
    }
}
