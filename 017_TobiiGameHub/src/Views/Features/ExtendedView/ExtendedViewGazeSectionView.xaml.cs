using System.Windows.Controls;
 
namespace Tobii.GameHub.Views.Features.ExtendedView
{
    /// <summary>
    /// Interaction logic for ExtendedViewGazeSectionView.xaml
    /// </summary>
    public partial class ExtendedViewGazeSectionView : UserControl
    {
        public ExtendedViewGazeSectionView()
        {
            // Gaze on/off and responsiveness, then the GazeLimitsSection slot and the reset.
            InitializeComponent();
        }
    }
}
