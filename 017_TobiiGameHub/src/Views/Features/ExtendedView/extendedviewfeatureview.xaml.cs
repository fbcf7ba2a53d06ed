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
            // The three named content controls are stacked gaze, head, then controls, and that
            // order is the order shown.
            InitializeComponent();
        }
    }
}
